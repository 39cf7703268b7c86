/*
 * Builds a sprite's world matrix as scale then offset, and its texture matrix as a fixed Z
 * rotation then scaling by 9 over the size (width 900 gives 0.01), storing both transposed.
 */
using SharpDX;

public struct SpriteTransform
{
    public Matrix WorldMatrix;
    public Matrix TextureMatrix;

    internal void SetTransforms(float scaleX, float scaleY, float offsetX, float offsetY, float width, float height)
    {
        this.WorldMatrix = Matrix.Scaling(scaleX, scaleY, 1f) * Matrix.Translation(offsetX, offsetY, 0.0f);
        this.TextureMatrix = Matrix.RotationZ(0.7853982f) * Matrix.Scaling(9f / width, 9f / height, 1f);
        this.WorldMatrix.Transpose();
        this.TextureMatrix.Transpose();
    }
}
