/*
 * Width and height as floats, padded with two floats to 16 bytes in declared order.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct Size2D
{
    public float Width, Height;
    float pad0, pad1;
}
