/// <summary>
/// Returns a map pin for waypoint assets and null for any other asset.
/// </summary>
public sealed class SonarAdapterFactory
{
	public static MapElement CreateSonarAdapter(Asset asset, SidescanVisual visual)
	{
		if (asset is WaypointVisual)
		{
			return new WaypointPin(asset as WaypointVisual);
		}
		return null;
	}
}
