/// <summary>
/// Pairs a depth with an integer index. The constructor sets both through the same setters that
/// callers use later.
/// </summary>
internal sealed class DepthSample
{
    private double _depth;
    private int _index;

    internal DepthSample(double depth, int index)
    {
        Depth(depth);
        Index(index);
    }

    internal double Depth()
    {
        return _depth;
    }

    internal void Depth(double value)
    {
        _depth = value;
    }

    internal int Index()
    {
        return _index;
    }

    internal void Index(int value)
    {
        _index = value;
    }
}
