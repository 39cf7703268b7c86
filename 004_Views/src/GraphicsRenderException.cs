/*
 * Parameterless graphics exception whose message comes from one fixed resource string.
 */
using System.Windows.Controls;

public sealed class GraphicsRenderException : GraphicsException
{
    public GraphicsRenderException() : base(ResourceStringLoader.GetString(535838634))
    {
    }
}
