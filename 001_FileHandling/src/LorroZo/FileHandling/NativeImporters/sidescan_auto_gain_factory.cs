using LorroZo.Core;

namespace LorroZo.FileHandling.NativeImporters
{
    public class sidescan_auto_gain_factory
    {
        public static sidescan_auto_gain_importer create_sidescan_auto_gain(eSonarType channel)
        {
            switch (channel)
            {
                case eSonarType.RawSideStructure:
                    return new sl2_auto_gain_importer(10);
                case eSonarType.HumminBird83KHz:
                case eSonarType.HumminBird200KHz:
                case eSonarType.HumminBird455KHz:
                case eSonarType.HumminBird800KHz:
                    return new hb_auto_gain_importer(10);
                default:
                    return null;
            }
        }
    }
}
