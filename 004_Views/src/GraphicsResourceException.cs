/*
 * Graphics exception that loads its message from one fixed resource string.
 */
using System.Windows.Controls;

public sealed class GraphicsResourceException : GraphicsException
{
    public GraphicsResourceException() : base(ResourceStringLoader.GetString(535837950))
    {
    }
}
