namespace GalteZo.MapTiles
{
	/// <summary>
	/// Tile providers which the map can load in the background
	/// </summary>
	public enum eMapTileSource
	{
		/// <summary>
		/// Open Street Map
		/// </summary>
		MapQuestOpenStreetMap,
		/// <summary>
		/// Aerial photos
		/// </summary>
		MapQuestAerial,
		/// <summary>
		/// Open Cycle Landscape
		/// </summary>
		OpenCycleLandscape,
		/// <summary>
		/// Mapbox
		/// </summary>
		MapBox,
		/// <summary>
		/// Norwegian topographic maps
		/// </summary>
		NorwayTopo,
		/// <summary>
		/// Norwegian coastal charts
		/// </summary>
		NorwayCoastalCharts
	}
}
