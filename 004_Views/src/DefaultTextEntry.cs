/// <summary>
/// Text resource entry whose text is loaded from one fixed resource string.
/// </summary>
public sealed class DefaultTextEntry : TextResourceEntry
{
    public DefaultTextEntry() : base(ResourceStringLoader.GetString(535837426))
    {
    }
}
