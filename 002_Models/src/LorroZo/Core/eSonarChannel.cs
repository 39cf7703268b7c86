namespace LorroZo.Core
{
    /// <summary>
    /// A sonar channel as the views show it.
    /// </summary>
    public enum eSonarChannel
    {
        Primary,
        Secondary,
        Downscan,
        DportSidescan,
        DstbdSidescan,
        SportSidescan,
        multichannel
    }
}
