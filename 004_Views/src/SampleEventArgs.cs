/*
 * Event data holding a depth, a range and an IsValid flag as public fields.
 */
using System;

public sealed class SampleEventArgs : EventArgs
{
    public double Depth;
    public double Range;
    public bool IsValid;
}
