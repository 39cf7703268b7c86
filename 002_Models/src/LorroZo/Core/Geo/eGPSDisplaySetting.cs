/*
 * Selects the layout GPSCoordinateConverter uses; DegreesMinutesDecimal is its default.
 */
namespace LorroZo.Core.Geo
{
    public enum eGPSDisplaySetting
    {
        DegreesMinutesDecimal,
        DecimalDegrees
    }
}
