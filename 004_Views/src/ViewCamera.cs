/*
 * Camera that passes position, target and up to CameraBase, then resets Orientation to identity.
 */
using SharpDX;

public sealed class ViewCamera : CameraBase
{
    public ViewCamera()
    {
    }

    public override void __n4ceda1773169ed8e5b79cd55(
      Vector3 position,
      Vector3 target,
      Vector3 up)
    {
        base.__n4ceda1773169ed8e5b79cd55(position, target, up);
        this.Orientation = Quaternion.Identity;
    }
}
