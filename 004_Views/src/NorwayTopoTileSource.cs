/*
 * Supplies topographic map tiles for Norway, passing zoom, column and row as query parameters of a
 * fixed tile-server address.
 */
using GalteZo.MapTiles;
using System;

public sealed class NorwayTopoTileSource : TileSource
{
	public NorwayTopoTileSource()
		: base(eMapTileSource.NorwayTopo)
	{
	}

	protected override Uri URI(int x, int y, int z)
	{
		return new Uri(string.Format("http://{0}.statkart.no/gatekeeper/gk/gk.open_gmaps?layers=topo2&zoom={1}&x={2}&y={3}", "opencache", z.ToString(), x.ToString(), y.ToString()));
	}

	public override string MapLicenseFileName => "Kartdata";
}
