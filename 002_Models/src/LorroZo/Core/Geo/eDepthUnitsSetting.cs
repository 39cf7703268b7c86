/*
 * Selects depth units; UnitsFormatter treats anything but Feet as metres.
 */
namespace LorroZo.Core.Geo
{
    public enum eDepthUnitsSetting
    {
        Metric,
        Feet
    }
}
