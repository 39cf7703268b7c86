/*
 * Camera that passes position, target and up to CameraBase, then resets Orientation to identity.
 */
using SharpDX;

public sealed class ViewCamera : CameraBase
{
    public ViewCamera()
    {
    }

    public override void SetView(
      Vector3 position,
      Vector3 target,
      Vector3 up)
    {
        base.SetView(position, target, up);
        this.Orientation = Quaternion.Identity;
    }
}
