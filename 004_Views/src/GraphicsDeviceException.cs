/*
 * Graphics exception that takes its message from one fixed resource string.
 */
using System.Windows.Controls;

public sealed class GraphicsDeviceException : GraphicsException
{
    public GraphicsDeviceException() : base(ResourceStringLoader.GetString(535836721))
    {
    }
}
