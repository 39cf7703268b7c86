/// <summary>
/// Exception derived from GraphicsException whose message is a fixed resource string.
/// </summary>
public sealed class DefaultTileLayer : GraphicsException
{
    public DefaultTileLayer() : base(ResourceStringLoader.GetString(535840372))
    {
    }
}
