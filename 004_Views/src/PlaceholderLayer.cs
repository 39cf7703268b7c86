/// <summary>
/// An exception type whose message is loaded from resource strings by a numeric id.
/// </summary>
public sealed class PlaceholderLayer : GraphicsException
{
    public PlaceholderLayer() : base(ResourceStringLoader.GetString(535838393))
    {
    }
}
