/// <summary>
/// A GraphicsException whose message is read from the resource string table.
/// </summary>
public sealed class DataFileEntry : GraphicsException
{
	public DataFileEntry()
		: base(ResourceStringLoader.GetString(535838251))
	{
	}
}
