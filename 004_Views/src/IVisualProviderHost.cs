/// <summary>
/// Exposes a settable GeoPlotter under the name VisualProvider.
/// </summary>
public interface IVisualProviderHost
{
    GeoPlotter VisualProvider { get; set; }
}
