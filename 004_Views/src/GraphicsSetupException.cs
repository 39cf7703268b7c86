/*
 * Graphics exception whose message is loaded from one fixed resource string.
 */
using System.Windows;

public sealed class GraphicsSetupException : GraphicsException
{
    public GraphicsSetupException() : base(ResourceStringLoader.GetString(535839144))
    {
    }
}
