/*
 * Base for providers that pick the MapTile list for an extent and view size and pass it to a
 * fetcher, cancelling any earlier request first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using LorroZo.Models;

public abstract class TileProvider
{
    protected ITileFetcher tileFetcher;

    public abstract List<MapTile> GetTiles(GeographicExtent extent, Size viewSize);

    protected TileProvider(ITileFetcher fetcher) => this.tileFetcher = fetcher;

    /// <summary>
    /// Gives fractional tile coordinates at the zoom; longitude 0, latitude 0 at zoom 2 maps to (2,
    /// 2).
    /// </summary>
    protected Point LonLatToTile(double longitude, double latitude, int zoom) => new Point()
    {
        X = (longitude + 180.0) / 360.0 * (double)(1 << zoom),
        Y = (1.0 - Math.Log(Math.Tan(latitude * Math.PI / 180.0) + 1.0 / Math.Cos(latitude * Math.PI / 180.0)) / Math.PI) / 2.0 * (double)(1 << zoom)
    };

    public void RequestTiles(List<MapTile> tiles)
    {
        this.tileFetcher.CancelGetTiles();
        this.tileFetcher.BeginGetTiles(tiles);
    }
}
