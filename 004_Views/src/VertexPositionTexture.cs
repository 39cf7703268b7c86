/*
 * Defines a textured vertex whose 2D position is stored in homogeneous form with z = 0 and w = 1.
 */
using System;
using SharpDX;
using SharpDX.Direct3D11;
using Buffer = SharpDX.Direct3D11.Buffer;

public struct VertexPositionTexture
{
    public Vector4 Position;

    public Vector2 TexCoord;

    public VertexPositionTexture(float x, float y, float u, float v)
    {
        this.Position = new Vector4(x, y, 0.0f, 1.0f);
        this.TexCoord = new Vector2(u, v);
    }
}
