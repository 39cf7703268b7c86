/*
 * Where the shown part of the sonar data (a block of time x depth) lies in the whole data's -1..1
 * space: the horizontal and vertical scale that fill the view with the block, and the offsets that
 * bring its centre to the view's centre.
 */
using System.Windows;

internal sealed class SonarCellGeometry : IViewportMetrics
{
    private readonly Rect _dataExtent;
    private float _scale, _zoom, _offsetX, _offsetY;

    public SonarCellGeometry(Rect dataExtent, Rect dataBlock)
    {
        _dataExtent = dataExtent;
        SetBounds(dataBlock);
    }

    /// <summary>
    /// Horizontal scale.
    /// </summary>
    public float Scale() => _scale;

    /// <summary>
    /// Vertical scale.
    /// </summary>
    public float Zoom() => _zoom;

    public float OffsetX() => _offsetX;

    public float OffsetY() => _offsetY;

    public void SetBounds(Rect bounds)
    {
        _scale = (float)(_dataExtent.Width / bounds.Width);
        _zoom = (float)(_dataExtent.Height / bounds.Height);
        // the block's centre in the -1..1 space (depth runs downwards, so y is flipped), moved to 0
        double centreX = ((bounds.X + bounds.Width / 2) - _dataExtent.X) / _dataExtent.Width * 2 - 1;
        double centreY = -(((bounds.Y + bounds.Height / 2) - _dataExtent.Y) / _dataExtent.Height * 2 - 1);
        _offsetX = (float)(-centreX * _scale);
        _offsetY = (float)(-centreY * _zoom);
    }
}
