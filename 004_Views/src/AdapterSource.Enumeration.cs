/*
 * The adapters of the system, each kept in the bag so that the caller's bag disposes them.
 */
using System.Collections.Generic;
using SharpDX.DXGI;

public static partial class AdapterSource
{
    public static IEnumerable<Adapter> EnumerateAdapters(DisposableBag disposables)
    {
        foreach (Adapter adapter in GraphicsAdapters.EnumerateAdapters())
            yield return disposables.Track(adapter);
    }
}
