/*
 * Tile source for coastal chart tiles whose URI is built from a resource format string and shares
 * the license file name resource.
 */
using System;
using LorroZo.Models;
using GalteZo.MapTiles;

/// <summary>
/// Provides support for the Norwegian coastal chart tiles.
/// </summary>
public sealed class NorwayCoastalTileSource : TileSource
{
    /// <summary>
    /// Default constructor.
    /// </summary>
    public NorwayCoastalTileSource() : base(eMapTileSource.NorwayCoastalCharts)
    {
    }

    protected override Uri URI(int x, int y, int zoom)
    {
        // A second resource string fills the first placeholder, followed by zoom, x and y.
        return new Uri(
            String.Format(
                ResourceStringLoader.GetString(535848786), ResourceStringLoader.GetString(535848757), zoom.ToString(), x.ToString(), y.ToString()));

    }
    public override string MapLicenseFileName
    {
        get
        {
            return ResourceStringLoader.GetString(535848461);
        }
    }
}
