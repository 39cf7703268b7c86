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
        multichannel,
        // a CHIRP down-looking and a CHIRP scanning channel, shown fused as one
        ChirpDownward,
        ChirpScan,
        SocketChirp,
        // slots of the channel panel's layout
        Port,
        Starboard,
        Bathymetry
    }
}
