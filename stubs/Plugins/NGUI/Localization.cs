// Stand-in for NGUI's Localization, as LanguageSelection uses it: the known languages and the current one.
public static class Localization
{
	public static string[] knownLanguages;

	public static string language { get; set; }
}
