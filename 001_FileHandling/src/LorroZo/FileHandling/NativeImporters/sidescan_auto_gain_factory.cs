/*
 * Chooses the auto-gain importer for a sonar channel: side-structure gets the sl2 one and the
 * three other side-scan types listed get the hb one, each with 10 bands; any other channel gets
 * null, meaning no auto gain.
 */
using LorroZo.Core;

namespace LorroZo.FileHandling.NativeImporters
{
    public class sidescan_auto_gain_factory
    {
        public static sidescan_auto_gain_importer create_auto_gain_importer(eSonarType channel)
        {
            switch (channel)
            {
                case eSonarType.RawSideStructure:
                    return new sl2_auto_gain_importer(10);
                case eSonarType.HumminbirdSideScan:
                case eSonarType.HumminbirdLSI:
                case eSonarType.HumminbirdMSI:
                    return new hb_auto_gain_importer(10);
                default:
                    return null;
            }
        }
    }
}
