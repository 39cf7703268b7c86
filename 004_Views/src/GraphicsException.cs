/*
 * Base exception for rendering errors, carrying only a message.
 */
using System;

public class GraphicsException : Exception
{
    public GraphicsException(string message) : base(message) { }
}
