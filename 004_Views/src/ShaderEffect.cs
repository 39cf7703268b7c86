/// <summary>
/// Exception whose fixed message is read from the string resources.
/// </summary>
public sealed class ShaderEffect : GraphicsException
{
    public ShaderEffect()
        : base(ResourceStringLoader.GetString(535840463))
    {
    }
}
