/// <summary>
/// Reports whether the best available graphics adapter reaches a given Direct3D feature level.
/// </summary>
public sealed class GraphicsCapabilities
{
    public GraphicsCapabilities()
    {
    }

    public static bool SupportsFeatureLevel(SharpDX.Direct3D.FeatureLevel featureLevel)
    {
        using (var disposables = new DisposableBag())
        {
            // The bag disposes whatever the adapter lookup registered in it when the using block
            // ends, including on the early return.
            SharpDX.DXGI.Adapter adapter = AdapterSource.GetBestAdapter(disposables);
            // Feature levels are ordered numerically, so >= accepts the requested level or any
            // higher one; no adapter means false.
            if (adapter != null && SharpDX.Direct3D11.Device.GetSupportedFeatureLevel(adapter) >= featureLevel)
                return true;
        }
        return false;
    }
}
