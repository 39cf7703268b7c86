/// <summary>
/// An exception whose message is a fixed string loaded from resources.
/// </summary>
public sealed class OverlayDescriptorFour : GraphicsException
{
	public OverlayDescriptorFour() : base(ResourceStringLoader.GetString(535838473))
	{ }
}
