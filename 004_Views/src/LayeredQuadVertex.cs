/*
 * Vertex pairing a position, with fixed z and w, and a per-vertex layer.
 */
using SharpDX;

public struct LayeredQuadVertex
{
    public Vector4 Position;
    public float Layer;

    public LayeredQuadVertex(float x, float y, float layer)
    {
        this.Position = new Vector4(x, y, 0.999999f, 1.0f);
        this.Layer = layer;
    }
}
