/*
 * Extends the Direct3D render contract with handlers for WPF mouse button, move, wheel and key
 * events, each given the element that raised it. Button release and key release have their own
 * calls.
 */
using System.Windows;
using System.Windows.Input;
using SharpDX.WPF;

public interface IDirectInputHandler : IDirect3D
{
    void HandleMouseButton(UIElement sender, MouseButtonEventArgs e);
    void HandleMouseMove(UIElement sender, MouseEventArgs e);
    void HandleMouseButtonUp(UIElement sender, MouseButtonEventArgs e);
    void HandleMouseWheel(UIElement sender, MouseWheelEventArgs e);
    void HandleKey(UIElement sender, KeyEventArgs e);
    void HandleKeyUp(UIElement sender, KeyEventArgs e);
}
