/// <summary>
/// An exception whose message is a fixed string loaded from resources.
/// </summary>
public sealed class OverlayDescriptorTwo : GraphicsException
{
	public OverlayDescriptorTwo() : base(ResourceStringLoader.GetString(535836904))
	{ }
}
