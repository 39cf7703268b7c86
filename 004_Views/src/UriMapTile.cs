/*
 * Map tile whose Uri is parsed from an absolute address string.
 */
using LorroZo.Core.Geo;
using GalteZo.MapTiles;
using System;

public sealed class UriMapTile : MapTile
{
    public UriMapTile(string url, int zoomLevel, int tileX, int tileY) : base(zoomLevel, tileX, tileY)
    {
        Uri = new Uri(url);
    }
}
