/// <summary>
/// Holds the path string of the log configuration JSON file.
/// </summary>
public class LogConsts
{
    public static readonly string ConfigPath = "/Data/logconfig.json";
}
