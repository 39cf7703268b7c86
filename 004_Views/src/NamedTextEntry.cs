/// <summary>
/// A GraphicsException whose message comes from the resource string table.
/// </summary>
public sealed class NamedTextEntry : GraphicsException
{
	public NamedTextEntry()
		: base(ResourceStringLoader.GetString(535838920))
	{
	}
}
