/*
 * Camera whose mouse drags only accumulate a rotation quaternion and its matrix, leaving position,
 * target and Orientation unchanged. SetView resets the rotation and records the position-to-target
 * distance.
 */
using SharpDX;
using System.Windows;

public sealed class ArcballCamera : CameraBase
{
    private float distance;
    private SharpDX.Matrix rotationMatrix;
    private Quaternion rotation;
    public ArcballCamera()
    {
    }
    public override void SetView(Vector3 newPosition, Vector3 newTarget, Vector3 newUp)
    {
        base.SetView(newPosition, newTarget, newUp);
        rotation = Quaternion.Identity;
        distance = (newPosition - newTarget).Length();
        UpdateRotationMatrix();
    }
    private void UpdateRotationMatrix()
    {
        rotationMatrix = SharpDX.Matrix.RotationQuaternion(rotation);
    }
    protected override void Rotate(Quaternion delta)
    {
        // Overriding the base Rotate means drags never move the target; the turn is visible only
        // through GetRotationMatrix.
        rotation *= delta;
        UpdateRotationMatrix();
    }
    public SharpDX.Matrix GetRotationMatrix()
    {
        return rotationMatrix;
    }
}
