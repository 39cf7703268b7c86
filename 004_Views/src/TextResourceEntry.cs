/// <summary>
/// A GraphicsException with either a resource-table default message or a caller-supplied message.
/// </summary>
public class TextResourceEntry : GraphicsException
{
	public TextResourceEntry()
		: base(ResourceStringLoader.GetString(535840133))
	{
	}

	public TextResourceEntry(string message)
		: base(message)
	{
	}
}
