/// <summary>
/// A graphics exception whose fixed message is loaded from the resource strings.
/// </summary>
public sealed class StatusLayer : GraphicsException
{
    public StatusLayer() : base(ResourceStringLoader.GetString(535835416))
    {
    }
}
