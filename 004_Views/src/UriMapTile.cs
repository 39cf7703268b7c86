/*
 * Map tile whose Uri is parsed from an absolute address string.
 */
using LorroZo.Core.Geo;
using GalteZo.MapTiles;
using System;

public sealed class UriMapTile : MapTile
{
    public UriMapTile(string url, int tileX, int tileY, int zoomLevel) : base(tileX, tileY, zoomLevel)
    {
        Uri = new Uri(url);
    }
}
