/*
 * Provides OpenCycleLandscape map tiles by building each tile address from resource strings with
 * the zoom, x and y values in between.
 */
using System;
using System.Globalization;
using GalteZo.MapTiles;

/// <summary>
/// Open Street Map cycle tile source
/// </summary>
public sealed class OpenCycleTileSource : TileSource
{
	public OpenCycleTileSource() : base(eMapTileSource.OpenCycleLandscape)
	{ }

	public override string MapLicenseFileName
	{
		get { return ResourceStringLoader.GetString(535848103); }
	}

	protected override Uri URI(int x, int y, int z)
	{
		// The parts go in the order zoom, x, y, with the same separator between x and y. Invariant
		// culture keeps the numbers free of locale digits or grouping.
		return new Uri(ResourceStringLoader.GetString(535848146) + z.ToString(CultureInfo.InvariantCulture)
			 + ResourceStringLoader.GetString(535848160) + x.ToString(CultureInfo.InvariantCulture)
			 + ResourceStringLoader.GetString(535848160) + y.ToString(CultureInfo.InvariantCulture)
			 + ResourceStringLoader.GetString(535848168));
	}
}
