/*
 * Disposes the referenced object and sets the variable to null, so a second call does nothing.
 */
using System;

public static class DisposableHelper
{
    public static void DisposeIfNotNull<T>(ref T disposable) where T : class, IDisposable
    {
        if (disposable != null)
        {
            disposable.Dispose();
            disposable = default(T);
        }
    }
}
