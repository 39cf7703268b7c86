/// <summary>
/// The settings of a smoothed bottom trace: the depth that sets the bottom detector's window and the
/// width of the moving average. The constructor sets both through the same setters that callers use
/// later.
/// </summary>
internal sealed class BottomTraceSettings
{
    private double _depth;
    private int _smoothingWidth;

    internal BottomTraceSettings(double depth, int smoothingWidth)
    {
        Depth(depth);
        SmoothingWidth(smoothingWidth);
    }

    internal double Depth()
    {
        return _depth;
    }

    internal void Depth(double value)
    {
        _depth = value;
    }

    internal int SmoothingWidth()
    {
        return _smoothingWidth;
    }

    internal void SmoothingWidth(int value)
    {
        _smoothingWidth = value;
    }
}
