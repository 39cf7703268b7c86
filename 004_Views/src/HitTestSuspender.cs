/*
 * Keeps one shared list of WPF elements and switches their hit testing off or on together. Callers
 * get the single instance through GetInstance, which creates it on first call, add elements with
 * Register (duplicates are stored once), then pair DisableHitTest with a later EnableHitTest.
 */
using System.Windows;

internal sealed class HitTestSuspender : ObservableBase
{
    private static HitTestSuspender instance = null;
    private System.Collections.Generic.List<System.Windows.FrameworkElement> elements = new System.Collections.Generic.List<System.Windows.FrameworkElement>();

    private HitTestSuspender()
    {
    }

    internal static HitTestSuspender GetInstance()
    {
        if (instance == null)
        {
            instance = new HitTestSuspender();
        }
        return instance;
    }

    internal void Register(System.Windows.FrameworkElement element)
    {
        if (!this.elements.Contains(element))
        {
            this.elements.Add(element);
        }
    }

    internal void Unregister(System.Windows.FrameworkElement element)
    {
        if (this.elements.Contains(element))
        {
            this.elements.Remove(element);
        }
    }

    internal void DisableHitTest()
    {
        foreach (System.Windows.FrameworkElement current in this.elements)
        {
            current.IsHitTestVisible = false;
        }
    }

    /// <summary>
    /// Sets every registered element hit-testable, even one that was not before DisableHitTest,
    /// because earlier values are not kept.
    /// </summary>
    internal void EnableHitTest()
    {
        foreach (System.Windows.FrameworkElement current in this.elements)
        {
            current.IsHitTestVisible = true;
        }
    }
}
