/*
 * Selects speed units; UnitsFormatter falls back to knots otherwise.
 */
namespace LorroZo.Core.Geo
{
    public enum eSpeedUnitsSetting
    {
        Knots,
        KilometresPerHour,
        MilesPerHour
    }
}
