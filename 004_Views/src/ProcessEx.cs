/*
 * Process helpers.
 */
using System.Diagnostics;

public static class ProcessEx
{
    /// <summary>
    /// Opens the address in the default browser; an empty address opens nothing.
    /// </summary>
    public static void OpenUrl(string url)
    {
        if (!string.IsNullOrEmpty(url))
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
    }
}
