/*
 * Lifecycle for GPU resources: initialized with a given Direct3D 11 device, rendered each frame,
 * then released.
 */
using SharpDX.Direct3D11;

public interface IDeviceResource
{
    void Render();
    void Initialize(Device device);
    void Release();
}
