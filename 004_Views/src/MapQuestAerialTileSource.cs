/*
 * Tile source for aerial tiles: each tile URI is a resource format string filled with zoom, x and
 * y in that order, and the license file name also comes from resources.
 */
using System;
using GalteZo.MapTiles;

public sealed class MapQuestAerialTileSource : TileSource
{
    public MapQuestAerialTileSource()
        : base(eMapTileSource.MapQuestAerial)
    {

    }

    protected override Uri URI(int x, int y, int zoom)
    {
        return new Uri(String.Format(ResourceStringLoader.GetString(535848523),
                    zoom.ToString(), x.ToString(), y.ToString()));
    }

    public override string MapLicenseFileName
    {
        get
        {
            return ResourceStringLoader.GetString(535848461);
        }
    }
}
