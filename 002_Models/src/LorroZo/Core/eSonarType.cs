namespace LorroZo.Core
{
    /// <summary>
    /// What a ping's channel is, as the log readers deliver it.
    /// </summary>
    public enum eSonarType
    {
        // Lowrance sl2/sl3 channel codes: the readers cast the recorded code to this type
        LowrancePrimary = 0,
        LowranceSecondary = 1,
        RawDownStructure = 2,
        LowrancePortSideScan = 3,
        LowranceStbdSideScan = 4,
        RawSideStructure = 5,
        LowranceSteerable = 9,

        // Humminbird channels, named by the recorded log file
        HumminbirdDown = 10,
        HumminbirdSideScan,
        HumminbirdDownSI,
        HumminbirdLSI,
        HumminbirdMSI,

        // Garmin channels
        Garmin66Cv = 20,
        GarminDown,
        GarminDownCHIRP,

        NA = 100,
        Unsupported,

        // how the sonar renderer draws a channel
        SidescanAutoGain = 200,
        BackscatterOnly,
        BackscatterOnlyAutoGain,
        Scanline,
        ScanlineAutoGain
    }
}
