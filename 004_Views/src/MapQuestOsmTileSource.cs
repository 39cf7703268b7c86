/*
 * Supplies map tiles from an OpenStreetMap tile server, building each JPEG tile address from zoom,
 * column and row in that order.
 */
using GalteZo.MapTiles;
using System;

public sealed class MapQuestOsmTileSource : TileSource
{
	public MapQuestOsmTileSource()
		: base(eMapTileSource.MapQuestOpenStreetMap)
	{
	}

	protected override Uri URI(int x, int y, int z)
	{
		return new Uri(string.Format("http://otile1.mqcdn.com/tiles/1.0.0/osm/{0}/{1}/{2}.jpg", z.ToString(), x.ToString(), y.ToString()));
	}

	public override string MapLicenseFileName => "MapQuest";
}
