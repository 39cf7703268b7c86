/*
 * Lists the map tiles needed to cover a geographic extent drawn at a given pixel size. It collects
 * them from every zoom from 1 up to a level chosen from the extent's longitude span.
 */
using LorroZo.Core.Geo;
using LorroZo.Models;
using GalteZo.MapTiles;
using System;
using System.Collections.Generic;
using System.Windows;

public sealed class MapTileProvider : TileProvider
{
    private readonly MapTileLoader tileLoader;
    public MapTileProvider(MapTileLoader loader) : base(loader)
    {
        tileLoader = loader;
    }
    public override List<MapTile> GetTiles(GeographicExtent extent, Size size)
    {
        int zoom;
        int tileY;
        int tileX;
        // Zoom is log2 of pixels per degree times 360/350, rounded: 1024 pixels over 10 degrees
        // gives log2(105.3) = 6.72, which rounds to 7. The loop limit is then kept between 1 and
        // 18, while the unclamped value is passed to TilesForPosition.
        int zoomLevel = (int)(0.5 + Math.Log(size.Width / (extent.MaxLongitude - extent.MinLongitude) * 360.0 / 350.0, 2.0));
        List<MapTile> tiles;
        List<MapTile> positionTiles;
        int maxZoom = Math.Max(1, Math.Min(zoomLevel, 18));
        tiles = new List<MapTile>();
        for (zoom = 1; zoom <= maxZoom; zoom++)
        {
            int minX;
            int maxX;
            int maxY;
            // The corners are converted to tile indices at this zoom, and both loops include their
            // end indices.
            Point topLeft = LonLatToTile(extent.MinLongitude, extent.MaxLatitude, zoom);
            Point bottomRight = LonLatToTile(extent.MaxLongitude, extent.MinLatitude, zoom);
            minX = (int)topLeft.X;
            maxX = (int)bottomRight.X;
            int minY = (int)topLeft.Y;
            for (maxY = (int)bottomRight.Y, tileY = minY; tileY <= maxY; tileY++)
            {
                for (tileX = minX; tileX <= maxX; tileX++)
                {
                    positionTiles = tileLoader.TileSource.TilesForPosition(tileX, tileY, zoom, zoomLevel);
                    if (positionTiles != null)
                    {
                        foreach (MapTile tile in positionTiles)
                        {
                            tiles.Add(tile);
                        }
                    }
                }
            }
        }
        return tiles;
    }
}
