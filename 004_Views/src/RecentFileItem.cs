/*
 * One entry of a recent-files menu.
 */
using GalteZo.UserSettings;

public sealed class RecentFileItem
{
    private readonly RecentFileDetails _details;

    public RecentFileItem(RecentFileDetails details)
    {
        _details = details;
    }

    public string FilePath => _details.FileName;
}
