/// <summary>
/// Rendering error whose message is loaded from resource strings by a fixed id.
/// </summary>
public sealed class FirstErrorException : GraphicsException
{
	public FirstErrorException()
		: base(ResourceStringLoader.GetString(535840644))
	{
	}
}
