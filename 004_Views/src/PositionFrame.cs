/// <summary>
/// Holds one vertex: a position with w fixed at 1, its texture coordinates (across a row, along the
/// rows, the slice), a time and the ranges at either end of the row. Interpolate blends position and
/// texture coordinates linearly toward another frame by amount, so 0 gives this frame and 1 gives
/// the other, and keeps this frame's time and ranges.
/// </summary>
public struct PositionFrame
{
    public SharpDX.Vector4 Position;
    public SharpDX.Vector3 Texture;
    public SharpDX.Vector2 Ranges;
    public float Time;

    public PositionFrame(float x, float y, float z, float u, float v, float slice, float time, float startRange, float endRange)
    {
        this.Position = new SharpDX.Vector4(x, y, z, 1f);
        this.Texture = new SharpDX.Vector3(u, v, slice);
        this.Ranges = new SharpDX.Vector2(startRange, endRange);
        this.Time = time;
    }

    public PositionFrame Interpolate(PositionFrame other, float amount)
    {
        return new PositionFrame
        {
            Position = SharpDX.Vector4.Lerp(this.Position, other.Position, amount),
            Texture = SharpDX.Vector3.Lerp(this.Texture, other.Texture, amount),
            Time = this.Time,
            Ranges = this.Ranges
        };
    }
}
