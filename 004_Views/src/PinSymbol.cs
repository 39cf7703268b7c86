/*
 * The picture of a waypoint symbol in one colour, large and small, and where it is anchored at the
 * waypoint's position.
 */
using System.Windows.Media;

public sealed class PinSymbol
{
    public enum AnchorMode
    {
        Center,
        Bottom
    }

    private readonly AnchorMode _anchor;
    private readonly ImageSource _large;
    private readonly ImageSource _small;

    public PinSymbol(AnchorMode anchor, ImageSource large, ImageSource small)
    {
        _anchor = anchor;
        _large = large;
        _small = small;
    }

    public AnchorMode GetAnchorMode()
    {
        return _anchor;
    }

    public ImageSource GetLargeImage()
    {
        return _large;
    }

    public ImageSource GetSmallImage()
    {
        return _small;
    }
}
