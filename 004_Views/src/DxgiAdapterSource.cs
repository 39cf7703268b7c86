/*
 * Lazily yields one DXGI adapter per index, up to a count from AdapterSource, all from one
 * factory.
 */
using System.Collections.Generic;
using SharpDX.DXGI;

public static partial class DxgiAdapterSource
{
    private static IEnumerable<Adapter> EnumerateAdapters()
    {
        // In an iterator, the factory is disposed only when enumeration ends or the enumerator is
        // disposed.
        using (var factory = new Factory1())
        {
            int adapterCount = AdapterSource.GetAdapterCount();
            for (int adapterIndx = 0; adapterIndx < adapterCount; ++adapterIndx)
            {
                yield return factory.GetAdapter(adapterIndx);
            }
        }
    }
}
