/*
 * Three sealed GraphicsException types, each built with a fixed message fetched from
 * ResourceStringLoader by its ID, so throw sites supply no text.
 */
using System.Runtime.CompilerServices;
using System.Text;

public sealed class PrimaryOverlay : GraphicsException
{
    public PrimaryOverlay()
        : base(ResourceStringLoader.GetString(535839542))
    {
    }
}

public sealed class SecondaryOverlay : GraphicsException
{
    public SecondaryOverlay()
        : base(ResourceStringLoader.GetString(535839846))
    {
    }
}

public sealed class TertiaryOverlay : GraphicsException
{
    public TertiaryOverlay()
        : base(ResourceStringLoader.GetString(535836884))
    {
    }
}
