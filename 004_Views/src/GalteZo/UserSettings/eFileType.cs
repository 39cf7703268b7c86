/*
 * Kinds of entry to open: a sonar log, a waypoints file or a folder, with SonarLog as zero.
 */
namespace GalteZo.UserSettings
{
    public enum eFileType {
        SonarLog = 0,
        WaypointsFile,
        Folder
    }
}
