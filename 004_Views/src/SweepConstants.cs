/*
 * The time and range bounds of a sweep and the range its auto gain table covers, padded with three
 * floats to 32 bytes in declared order.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct SweepConstants
{
    public float TimeMin, RangeMin, GainRange;
    public float TimeMax, RangeMax;
    float pad0, pad1, pad2;
}
