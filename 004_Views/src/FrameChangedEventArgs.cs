/*
 * Carries one flag, HasChanged, that event handlers can set or read.
 */
using System;

public sealed class FrameChangedEventArgs : EventArgs
{
    public bool HasChanged;
}
