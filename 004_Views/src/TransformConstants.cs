/*
 * Constant-buffer layout of a 64-byte matrix and sixteen 4-byte fields, 128 bytes in all, a
 * multiple of 16.
 */
using SharpDX;

public struct TransformConstants
{
	public Matrix Transform;

	public float Blend;

	public float Reserved2;

	public float Reserved3;

	public float Reserved4;

	public float Reserved5;

	public float Reserved6;

	public float ValueMin;

	public float ValueMax;

	public float Reserved9;

	public int DisplayMode;

	public int LogMode;

	public float GainMix;

	public int Reserved13;

	public int Reserved14;

	private int padding1;

	private int padding2;

	/// <summary>
	/// Scales, then translates: scale 2,3 with offsets 10,20 maps (1,1) to (12,23). The matrix is
	/// transposed for HLSL column-major order.
	/// </summary>
	internal void SetScaleTranslation(float scaleX, float scaleY, float offsetX, float offsetY)
	{
		Transform = Matrix.Scaling(scaleX, scaleY, 1f) * Matrix.Translation(offsetX, offsetY, 0f);
		Transform.Transpose();
	}
}
