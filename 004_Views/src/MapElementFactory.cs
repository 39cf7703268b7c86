/// <summary>
/// Returns a map pin for waypoint assets and null for any other asset.
/// </summary>
public sealed class MapElementFactory
{
	public static MapElement CreateMapElement(Asset asset, SurveyItemPlottable surveyItem)
	{
		if (asset is WaypointAsset)
		{
			return new WaypointPin(asset as WaypointAsset);
		}
		return null;
	}
}
