/*
 * Selects between miles and kilometres as the distance unit.
 */
namespace LorroZo.Core.Geo
{
    public enum eDistanceUnitsSetting
    {
        Miles,
        Kilometres
    }
}
