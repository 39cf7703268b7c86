/// <summary>
/// An exception whose message is a fixed string loaded from resources.
/// </summary>
public sealed class OverlayDescriptorOne : GraphicsException
{
	public OverlayDescriptorOne() : base(ResourceStringLoader.GetString(535838782))
	{ }
}
