/*
 * Vertex pairing a position, with fixed z and w, and a per-vertex layer.
 */
using SharpDX;

public struct QuadVertex2
{
    public Vector4 Position;
    public float Layer;

    public QuadVertex2(float x, float y, float i)
    {
        this.Position = new Vector4(x, y, 0.999999f, 1.0f);
        this.Layer = i;
    }
}
