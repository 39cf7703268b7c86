/*
 * Lifecycle for GPU resources: initialized with or without a given Direct3D 11 device, then
 * released.
 */
using SharpDX.Direct3D11;

public interface IDeviceResource
{
    void Initialize();
    void Initialize(Device device);
    void Release();
}
