/*
 * Contract for a Direct3D renderer that is reset and rendered with per-frame event arguments.
 */
namespace SharpDX.WPF
{
    public interface IDirect3D
    {
        void Reset(FrameEventArgs args);
        void Render(FrameEventArgs args);
    }
}
