/*
 * Maps each eSonarType to the eSonarChannel it is shown on, as an extension method so callers can
 * write type.display_channel_for_channel(). Several device-specific types share one channel, so
 * the mapping is many-to-one and cannot be reversed to recover the type.
 */
namespace LorroZo.Core
{
    public static class SonarChannelExtensions
    {
        /// <summary>
        /// The display channel that shows pings of this type.
        /// </summary>
        public static eSonarChannel display_channel_for_channel(this eSonarType channel)
        {
            switch (channel)
            {
                case eSonarType.LowrancePrimary:
                case eSonarType.HumminbirdDown:
                case eSonarType.Garmin66Cv:
                case eSonarType.GarminDown:
                case eSonarType.GarminDownCHIRP:
                    return eSonarChannel.Primary;
                case eSonarType.RawDownStructure:
                case eSonarType.HumminbirdDownSI:
                    return eSonarChannel.Downscan;
                case eSonarType.LowrancePortSideScan:
                    return eSonarChannel.DportSidescan;
                case eSonarType.LowranceStbdSideScan:
                    return eSonarChannel.DstbdSidescan;
                case eSonarType.RawSideStructure:
                case eSonarType.HumminbirdSideScan:
                    return eSonarChannel.SportSidescan;
                case eSonarType.LowranceSteerable:
                    return eSonarChannel.multichannel;
                // Any type not listed above, including any other enum value, falls to Secondary
                // instead of throwing.
                default:
                    return eSonarChannel.Secondary;
            }
        }
    }
}
