/*
 * Quad vertex position with z fixed at 0.999999 and w at 1.
 */
using SharpDX;

public struct QuadVertex
{
    public Vector4 position;

    public QuadVertex(float x, float y) => this.position = new Vector4(x, y, 0.999999f, 1f);
}
