using System.Collections.Generic;
using SharpDX.DXGI;

public static partial class DxgiAdapterSource
{
    private static IEnumerable<Adapter> EnumerateAdapters()
    {
        using (var factory = new Factory())
        {
            int adapterCount = GetDXGIAdapterCount();
            for (int adapterIndx = 0; adapterIndx < adapterCount; ++adapterIndx)
            {
                yield return ComCaster.Cast<Adapter>(factory.GetAdapter(adapterIndx));
            }
        }
    }
}
