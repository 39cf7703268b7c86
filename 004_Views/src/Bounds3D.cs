/*
 * Three minimum and two maximum float bounds, padded with three floats to 32 bytes in declared
 * order.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct Bounds3D
{
    public float MinX, MinY, MinZ;
    public float MaxX, MaxY;
    float pad0, pad1, pad2;
}
