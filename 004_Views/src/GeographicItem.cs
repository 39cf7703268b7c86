/*
 * Base for Mercator visuals that carry a geographic extent, which the Extent method pair stores
 * and returns unchanged.
 */
using LorroZo.Models;

public abstract class GeographicItem : MercatorVisualBase
{
    private GeographicExtent _extents;

    protected GeographicItem()
    {
    }

    public GeographicExtent Extent()
    {
        return _extents;
    }

    public void Extent(GeographicExtent value)
    {
        _extents = value;
    }
}
