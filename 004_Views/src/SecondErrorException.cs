/// <summary>
/// Rendering error whose message is loaded from resource strings by a fixed id.
/// </summary>
public sealed class SecondErrorException : GraphicsException
{
	public SecondErrorException()
		: base(ResourceStringLoader.GetString(535837516))
	{
	}
}
