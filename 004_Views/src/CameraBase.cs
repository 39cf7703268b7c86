/*
 * Keeps a camera's position, target and up vector together with left-handed view and perspective
 * projection matrices, and drives them from WPF mouse, wheel and keyboard events. Every setter
 * rebuilds its matrix at once, so the getters always return matrices that match the current
 * values. Key events only record which keys are held, and the keyboard motion happens when Update
 * is called with the elapsed frame time. Mouse drags and wheel events act immediately. SetView and
 * ResetView return everything to a stored home view.
 */
using SharpDX;
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;

public abstract class CameraBase
{
    private float rollSpeed;
    private float moveSpeed;
    private SharpDX.Matrix projectionMatrix;
    // Values used to build projection matrix.
    private float fieldOfView;
    private float aspectRatio;
    private float nearPlane;
    private float farPlane;
    private SharpDX.Matrix viewMatrix;
    private Vector3 position;
    private Vector3 initialPosition;
    private Vector3 target;
    private Vector3 initialTarget;
    private Vector3 up;
    private Vector3 initialUp;
    protected Vector2 MouseDownPosition;
    protected Vector2 LastDragPosition;
    /// <summary>
    /// Product of every mouse rotation since the last SetView, which resets it to identity; Move
    /// rotates its offsets by it so keyboard motion follows the way the camera has been turned.
    /// </summary>
    protected Quaternion Orientation;
    /// <summary>
    /// Keys currently held. Only the set of keys matters: OnKeyUp removes the entry and Update
    /// iterates the keys, so a key pressed twice before release still counts once.
    /// </summary>
    protected Dictionary<Key, bool> PressedKeys = new Dictionary<Key, bool>();
    private bool allowVerticalMovement = true;
    public CameraBase()
    {
        // The default home view sits at the origin looking along +Z with +Y up, and the projection
        // has a 60 degree field of view, square aspect, near plane 0.05 and far plane 100. SetView
        // is virtual, so a derived override such as ArcballCamera's already runs here, before the
        // derived constructor body.
        SetView(default(Vector3), new Vector3(0.0f, 0.0f, 1.0f), new Vector3(0.0f, 1.0f, 0.0f));
        this.SetProjection((float)(Math.PI / 3.0), 1.0f, 0.05f, 100.0f);
        SetDefaultSpeeds();
    }
    public void SetPositionAndTarget(Vector3 newPosition, Vector3 newTarget)
    {
        SetView(newPosition, newTarget, up);
    }
    public virtual void SetView(Vector3 newPosition, Vector3 newTarget, Vector3 newUp)
    {
        initialPosition = position = newPosition;
        initialTarget = target = newTarget;
        initialUp = up = newUp;
        Orientation = Quaternion.Identity;
        UpdateViewMatrix();
    }
    protected virtual void UpdateViewMatrix()
    {
        viewMatrix = Matrix.LookAtLH(position, target, up);
    }
    public void ResetView()
    {
        SetView(initialPosition, initialTarget, initialUp);
    }
    public Vector3 GetPosition()
    {
        return position;
    }
    public void SetPosition(Vector3 value)
    {
        position = value;
        UpdateViewMatrix();
    }
    public Vector3 GetTarget()
    {
        return target;
    }
    public void SetTarget(Vector3 value)
    {
        target = value;
        UpdateViewMatrix();
    }
    public Vector3 GetUp()
    {
        return up;
    }
    public void SetUp(Vector3 value)
    {
        up = value;
        UpdateViewMatrix();
    }
    public SharpDX.Matrix GetViewMatrix()
    {
        return viewMatrix;
    }
    private void UpdateProjectionMatrix()
    {
        projectionMatrix = Matrix.PerspectiveFovLH(fieldOfView, aspectRatio, nearPlane, farPlane);
    }
    public void SetProjection(float newFieldOfView, float newAspectRatio, float newNearPlane, float newFarPlane)
    {
        fieldOfView = newFieldOfView;
        aspectRatio = newAspectRatio;
        nearPlane = newNearPlane;
        farPlane = newFarPlane;
        UpdateProjectionMatrix();
    }
    public float GetNearPlane()
    {
        return nearPlane;
    }
    public void SetNearPlane(float value)
    {
        nearPlane = value;
        UpdateProjectionMatrix();
    }
    public float GetFarPlane()
    {
        return farPlane;
    }
    public void SetFarPlane(float value)
    {
        farPlane = value;
        UpdateProjectionMatrix();
    }
    public float GetAspectRatio()
    {
        return aspectRatio;
    }
    public void SetAspectRatio(float value)
    {
        aspectRatio = value;
        UpdateProjectionMatrix();
    }
    public float GetFieldOfView()
    {
        return fieldOfView;
    }
    public void SetFieldOfView(float value)
    {
        fieldOfView = value;
        UpdateProjectionMatrix();
    }
    public SharpDX.Matrix GetProjectionMatrix()
    {
        return projectionMatrix;
    }
    private void SetDefaultSpeeds()
    {
        // Both speeds apply per second of Update time: pi/5 radians (36 degrees) of roll and 3
        // units of movement. Wheel moves are not scaled by time, so each wheel event moves a full
        // 3 units.
        this.SetSpeeds((float)(Math.PI / 5.0), 3.0f);
    }
    protected static Vector2 ToScreenPoint(System.Windows.UIElement element, MouseEventArgs e)
    {
        System.Windows.Point point = e.GetPosition(element);
        // WPF's Y grows downward; subtracting it from the render height makes Y grow upward, so a
        // drag toward the top of the element gives a positive delta.Y.
        return new Vector2((float)point.X, (float)(element.RenderSize.Height - point.Y));
    }
    public void OnMouseDown(System.Windows.UIElement element, MouseButtonEventArgs e)
    {
        MouseDownPosition = ToScreenPoint(element, e);
        LastDragPosition = MouseDownPosition;
    }
    protected float GetDragAngle(Vector2 delta, System.Windows.UIElement element)
    {
        // The radius is half the larger side, clamped to at least 1 so a zero-size element causes
        // no division by zero. For an 800 by 600 element the radius is 400, so a 200 pixel drag
        // turns by 0.5 radians.
        float radius = (float)Math.Max(element.RenderSize.Width, element.RenderSize.Height) / 2f;
        if (radius < 1f)
        {
            radius = 1f;
        }
        return delta.Length() / radius;
    }
    public void OnMouseMove(System.Windows.UIElement element, MouseEventArgs e)
    {
        Vector2 current = ToScreenPoint(element, e);
        Vector2 delta = current - LastDragPosition;
        // Crossing (dx, dy, 0) with (0, 0, -1) gives (-dy, dx, 0), an axis in the screen plane at
        // right angles to the drag. A 10 pixel drag to the right gives the axis (0, 10, 0), which
        // is a turn about Y.
        Vector3 axis = Vector3.Cross(new Vector3(delta.X, delta.Y, 0.0f), new Vector3(0.0f, 0.0f, -1f));
        if (axis.LengthSquared() >= 1E-05)
        {
            float angle = this.GetDragAngle(delta, element);
            Quaternion rotation = Quaternion.RotationAxis(axis, angle);
            Rotate(rotation);
        }
        LastDragPosition = current;
    }
    public void OnMouseUp(System.Windows.UIElement element, MouseButtonEventArgs e)
    {
    }
    public void OnMouseWheel(System.Windows.UIElement element, MouseWheelEventArgs e)
    {
        // A positive wheel delta moves along local -Z and any other delta moves along +Z, by one
        // step of move speed per event regardless of the size of the delta.
        Vector3 direction = (e.Delta > 0) ? new Vector3(0.0f, 0.0f, -1f) : new Vector3(0.0f, 0.0f, 1f);
        Move(direction);
    }
    public void OnKeyDown(System.Windows.UIElement element, KeyEventArgs e)
    {
        PressedKeys[e.Key] = true;
        switch (e.Key)
        {
            case Key.Home:
                ResetView();
                e.Handled = true;
                break;
            case Key.End:
            case Key.B:
            case Key.C:
                break;
            case Key.Prior:
            case Key.Next:
            case Key.Left:
            case Key.Up:
            case Key.Right:
            case Key.Down:
            case Key.A:
            case Key.D:
            case Key.E:
            case Key.Q:
            case Key.S:
            case Key.W:
                // Movement and roll keys are marked handled so other handlers do not also act on
                // them; their motion is applied later by Update.
                e.Handled = true;
                break;
        }
    }
    /// <summary>
    /// Directions are in camera-local space: W or Up is +Z, S or Down is -Z, D or Right is +X, A or
    /// Left is -X, Prior is +Y and Next is -Y. Any other key gives zero.
    /// </summary>
    private static Vector3 GetMoveDirection(Key key)
    {
        switch (key)
        {
            case Key.Up:
            case Key.W:
                return new Vector3(0.0f, 0.0f, 1f);
            case Key.Down:
            case Key.S:
                return new Vector3(0.0f, 0.0f, -1f);
            case Key.Right:
            case Key.D:
                return new Vector3(1f, 0.0f, 0.0f);
            case Key.Left:
            case Key.A:
                return new Vector3(-1f, 0.0f, 0.0f);
            case Key.Prior:
                return new Vector3(0.0f, 1f, 0.0f);
            case Key.Next:
                return new Vector3(0.0f, -1f, 0.0f);
        }
        return default(Vector3);
    }
    private static float GetRollDirection(Key key)
    {
        switch (key)
        {
            case Key.E:
                return 1f;
            case Key.Q:
                return -1f;
        }
        return 0.0f;
    }
    public void OnKeyUp(System.Windows.UIElement element, KeyEventArgs e)
    {
        PressedKeys.Remove(e.Key);
    }
    public bool GetAllowVerticalMovement()
    {
        return allowVerticalMovement;
    }
    public void SetAllowVerticalMovement(bool value)
    {
        if (value == allowVerticalMovement)
        {
            return;
        }
        allowVerticalMovement = value;
    }
    /// <summary>
    /// Held keys are summed, so opposite keys cancel and diagonals are not normalised: W and D
    /// together give (1, 0, 1), about 1.41 times the single-key speed. With W held for 0.016
    /// seconds at the default speed, the camera moves 0.048 units forward.
    /// </summary>
    public void Update(TimeSpan elapsed)
    {
        float roll = 0.0f;
        Vector3 direction = default(Vector3);
        foreach (Key key in PressedKeys.Keys)
        {
            direction += GetMoveDirection(key);
            roll += GetRollDirection(key);
        }
        Move(direction * (float)elapsed.TotalSeconds);
        Roll(roll * (float)elapsed.TotalSeconds);
    }
    public void SetSpeeds(float newRollSpeed, float newMoveSpeed)
    {
        SetRollSpeed(newRollSpeed);
        SetMoveSpeed(newMoveSpeed);
    }
    public float GetRollSpeed()
    {
        return rollSpeed;
    }
    public void SetRollSpeed(float value)
    {
        rollSpeed = value;
    }
    public float GetMoveSpeed()
    {
        return moveSpeed;
    }
    public void SetMoveSpeed(float value)
    {
        moveSpeed = value;
    }
    protected virtual void Move(Vector3 offset)
    {
        // Y is removed in local space before the Orientation rotation, so Prior and Next stop
        // working, but forward motion of a turned camera can still change its height.
        if (!GetAllowVerticalMovement())
        {
            offset.Y = 0.0f;
        }
        offset *= GetMoveSpeed();
        // The offset is scaled by move speed and then rotated into world space. Position and
        // target shift by the same amount, so the view direction is unchanged.
        offset = GraphicsExtensions.TransformDirection(Matrix.RotationQuaternion(Orientation), offset);
        this.SetPosition(this.GetPosition() + offset);
        SetTarget(GetTarget() + offset);
        UpdateViewMatrix();
    }
    protected virtual void Roll(float angle)
    {
        angle *= GetRollSpeed();
        Matrix rotation = Matrix.RotationAxis(Vector3.Normalize(GetTarget() - GetPosition()), angle);
        SetUp(GraphicsExtensions.TransformDirection(rotation, GetUp()));
        UpdateViewMatrix();
    }
    protected virtual void Rotate(Quaternion rotation)
    {
        // The position-to-target direction is rotated, so the target swings around the camera
        // position and the camera turns in place; up is rotated with it.
        Matrix rotationMatrix = Matrix.RotationQuaternion(rotation);
        SetTarget(this.GetPosition() + GraphicsExtensions.TransformDirection(rotationMatrix, GetTarget() - this.GetPosition()));
        SetUp(GraphicsExtensions.TransformDirection(rotationMatrix, GetUp()));
        Orientation *= rotation;
        Orientation.Normalize();
    }
}
