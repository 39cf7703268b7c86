/*
 * Stand-in for the licence server that the program asks about its licence. There is no server
 * behind it, so it always refuses: never activated, no licence text, no days remaining. Activate
 * and Deactivate change nothing, and no key, date, setting or environment variable is read.
 */
public sealed class LicenseService
{
    private static readonly LicenseService instance = new LicenseService();

    private LicenseService()
    {
    }

    public static LicenseService Instance() => instance;

    /// <summary>Days left of the trial: none.</summary>
    public static double DaysRemaining() => 0;

    public bool IsActivated => false;

    public string License => string.Empty;

    /// <summary>Refused: the service stays not activated.</summary>
    public void Activate()
    {
    }

    public void Deactivate()
    {
    }
}
