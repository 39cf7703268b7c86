/*
 * Lists the DXGI graphics adapters lazily from one factory, which is disposed when enumeration
 * ends.
 */
using System.Collections.Generic;
using SharpDX.DXGI;

public static class GraphicsAdapters
{
    public static IEnumerable<Adapter> EnumerateAdapters()
    {
        using (var factory = new Factory1())
        {
            var count = factory.GetAdapterCount();
            for (int i = 0; i < count; i++)
            {
                yield return factory.GetAdapter(i);
            }
        }
    }
}
