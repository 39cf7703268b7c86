/*
 * Creates Direct3D 11 devices on the graphics adapter that supports the highest feature level.
 * GetBestAdapter walks every adapter, collecting them in a DisposableBag. CreateDevice owns that
 * bag and disposes it when it returns. A device is only made when the chosen adapter reaches the
 * requested minimum, and it is limited to exactly the level found.
 */
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Device = SharpDX.Direct3D11.Device;

/// <summary>
/// Picks the graphics adapter with the highest supported feature level
/// and creates Direct3D devices on it.
/// </summary>
public static partial class AdapterSource
{
    /// <summary>
    /// The cached number of adapters, or -1 when not yet counted.
    /// </summary>
    private static int adapterCount = -1;

    /// <summary>
    /// Gets the number of graphics adapters, counting them once.
    /// </summary>
    public static int GetAdapterCount()
    {
        // -1 marks "not yet counted"; the count is then kept for the process lifetime, so adapters
        // appearing later are not reflected.
        if (adapterCount == -1)
        {
            using (Factory factory = new Factory1())
            {
                adapterCount = factory.GetAdapterCount();
            }
        }

        return adapterCount;
    }

    /// <summary>
    /// Gets the adapter supporting the highest feature level.
    /// </summary>
    /// <param name="disposables">Collects the adapters for later disposal.</param>
    public static Adapter GetBestAdapter(DisposableBag disposables)
    {
        FeatureLevel bestLevel = FeatureLevel.Level_9_1;
        Adapter bestAdapter = null;

        foreach (Adapter adapter in EnumerateAdapters(disposables))
        {
            FeatureLevel level = Device.GetSupportedFeatureLevel(adapter);
            // The first adapter is always taken, whatever its level, and ties keep the earlier
            // one; for levels 10_0, 11_0, 11_0 the second adapter wins.
            if (bestAdapter == null || level > bestLevel)
            {
                bestAdapter = adapter;
                bestLevel = level;
            }
        }

        return bestAdapter;
    }

    /// <summary>
    /// Creates a device on the best adapter, or returns null when it does not
    /// reach the minimum feature level.
    /// </summary>
    public static Device CreateDevice(DeviceCreationFlags flags, FeatureLevel minimumLevel)
    {
        using (DisposableBag disposables = new DisposableBag())
        {
            Adapter adapter = GetBestAdapter(disposables);
            if (adapter == null)
            {
                return null;
            }

            // Returns null rather than throwing when the best adapter is below the minimum.
            FeatureLevel level = Device.GetSupportedFeatureLevel(adapter);
            if (level < minimumLevel)
            {
                return null;
            }

            // Only the detected level is offered, so the device is created at exactly that level.
            return new Device(adapter, flags, new FeatureLevel[] { level });
        }
    }
}
