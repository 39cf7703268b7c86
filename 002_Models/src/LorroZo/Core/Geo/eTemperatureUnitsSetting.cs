/*
 * Selects temperature units; UnitsFormatter converts only for Fahrenheit.
 */
namespace LorroZo.Core.Geo
{
    public enum eTemperatureUnitsSetting
    {
        Centigrade,
        Fahrenheit
    }
}
