// Stand-in for the UniClipboard plug-in: keeps the text last copied (there is no system clipboard here).
public class UniClipboard
{
    private static string text = string.Empty;

    public static void SetText(string str)
    {
        text = str ?? string.Empty;
    }
}
