using System.IO;
using LorroZo.Core;

namespace LorroZo.FileHandling.Sonar
{
    public static class sonar_image_reader_factory
    {
        /// <summary>
        /// The image reader that draws pings of the channel from the loader's log. Asking for one side of a
        /// composite side-scan log draws that half of each composite ping; either side of a Humminbird side-scan log
        /// draws its side-scan image. Garmin logs have no image reader (null).
        /// </summary>
        public static sonar_image_reader create_sonar_reader(SonarFileImageLoader loader, eSonarType channel, bool for_sonar_viewer)
        {
            bool from_composite = loader.Channel == eSonarType.RawSideStructure;
            if (loader.Channel == eSonarType.HumminbirdSideScan)
                return new hb_sidescan_image_reader(loader, loader.Channel);
            switch (channel)
            {
                case eSonarType.RawSideStructure:
                    return new sl2_si_both_image_reader(loader, channel);
                case eSonarType.LowrancePortSideScan:
                    return from_composite ? new sl2_port_sidescan_image_reader(loader, loader.Channel) : (sonar_image_reader)new sl2_2d_image_reader(loader, channel);
                case eSonarType.LowranceStbdSideScan:
                    return from_composite ? new sl2_stbd_sidescan_image_reader(loader, loader.Channel) : (sonar_image_reader)new sl2_2d_image_reader(loader, channel);
                case eSonarType.LowrancePrimary:
                case eSonarType.LowranceSecondary:
                case eSonarType.RawDownStructure:
                case eSonarType.LowranceSteerable:
                    return Path.GetExtension(loader.Filename).ToLower() == ".slg" ? new slg_image_reader(loader, channel) : (sonar_image_reader)new sl2_2d_image_reader(loader, channel);
                case eSonarType.HumminbirdSideScan:
                    return new hb_sidescan_image_reader(loader, channel);
                case eSonarType.HumminbirdDown:
                case eSonarType.HumminbirdDownSI:
                case eSonarType.HumminbirdLSI:
                case eSonarType.HumminbirdMSI:
                case eSonarType.NA:
                    return for_sonar_viewer ? new hb_sonar_viewer_image_reader(loader, channel) : (sonar_image_reader)new hb_2d_image_reader(loader, channel);
                default:
                    return null;
            }
        }
    }
}
