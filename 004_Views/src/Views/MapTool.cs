/*
 * Map interaction tools, with Select as the zero value followed by nine other modes.
 */
namespace Views
{
    public enum MapTool
    {
        Select = 0,
        Move,
        Zoom,
        RegionSelect,
        DropPin,
        Ruler,
        Draw,
        Calibrate,
        DefineMap,
        MeasureHeight
    }
}
