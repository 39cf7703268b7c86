/*
 * Places an inner geographic extent inside the -1..1 space of an outer extent. Each offset is the
 * center difference divided by half the outer size, and each scale is the size ratio. The inner
 * extent is fixed at construction, while ComputeTransform can be called again with a new outer
 * extent.
 */
using LorroZo.Models;

/// <summary>
/// Maps an inner geographic extent into the normalized coordinates of an outer extent.
/// </summary>
public sealed class ExtentTransform
{
    private GeographicExtent inner;
    private float offsetX;

    private float offsetY;

    private float scaleX;
    private float scaleY;


    public ExtentTransform(GeographicExtent inner, GeographicExtent outer)
    {
        this.inner = inner;
        ComputeTransform(outer);
    }

    public float GetOffsetX()
    {
        return this.offsetX;
    }

    private void SetOffsetX(float offsetX)
    {
        this.offsetX = offsetX;
    }

    public float GetOffsetY()
    {
        return this.offsetY;
    }

    private void SetOffsetY(float offsetY)
    {
        this.offsetY = offsetY;
    }

    public float GetScaleX()
    {
        return this.scaleX;
    }

    private void SetScaleX(float scaleX)
    {
        this.scaleX = scaleX;
    }

    public float GetScaleY()
    {
        return this.scaleY;
    }

    private void SetScaleY(float scaleY)
    {
        this.scaleY = scaleY;
    }

    public void ComputeTransform(GeographicExtent geographicExtent)
    {
        // Example: outer center longitude 10, width 4, inner center 11 gives (11-10)/2 = 0.5; a
        // zero outer width yields infinity or NaN, not an exception.
        this.SetOffsetX(
            (float)((inner.Center.Longitude -
                    geographicExtent.Center.Longitude) /
                   (geographicExtent.Width / 2)));
        var latOffset =
            (geographicExtent.Center.Latitude - inner.Center.Latitude)
            / (geographicExtent.Height / 2);
        // Negating the latitude difference makes a northern inner center positive: outer center
        // 60, height 2, inner 59.5 gives -(0.5/1) = -0.5.
        this.SetOffsetY(-1f * (float)latOffset);
        // Example: inner width 1 in outer width 4 gives a scale of 0.25.
        this.SetScaleX((float)(inner.Width / geographicExtent.Width));
        this.SetScaleY((float)(inner.Height / geographicExtent.Height));
    }
}
