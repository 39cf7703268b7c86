/// <summary>
/// An exception whose message is a fixed string loaded from resources.
/// </summary>
public sealed class OverlayDescriptorThree : GraphicsException
{
    public OverlayDescriptorThree() : base(ResourceStringLoader.GetString(535838594))
    { }
}
