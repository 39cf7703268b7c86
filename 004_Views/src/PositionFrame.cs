/// <summary>
/// Holds one vertex: a position with w fixed at 1, an offset, texture coordinates and a scale.
/// Interpolate blends position and offset linearly toward another frame by amount, so 0 gives this
/// frame and 1 gives the other, and keeps this frame's scale and texture coordinates.
/// </summary>
public struct PositionFrame
{
    public SharpDX.Vector4 Position;
    public SharpDX.Vector3 Offset;
    public SharpDX.Vector2 TexCoords;
    public float Scale;

    public PositionFrame(float x, float y, float z, float offsetX, float offsetY, float offsetZ, float scale, float u, float v)
    {
        this.Position = new SharpDX.Vector4(x, y, z, 1f);
        this.Offset = new SharpDX.Vector3(offsetX, offsetY, offsetZ);
        this.TexCoords = new SharpDX.Vector2(u, v);
        this.Scale = scale;
    }

    public PositionFrame Interpolate(PositionFrame other, float amount)
    {
        return new PositionFrame
        {
            Position = SharpDX.Vector4.Lerp(this.Position, other.Position, amount),
            Offset = SharpDX.Vector3.Lerp(this.Offset, other.Offset, amount),
            Scale = this.Scale,
            TexCoords = this.TexCoords
        };
    }
}
