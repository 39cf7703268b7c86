/*
 * Relays a GeoPlotter's visual mouse-up event to weak listeners, tracked separately for each
 * plotter. Listeners register under a specific plotter. WeakEventManager starts listening to that
 * plotter's delegate with its first listener and stops after its last.
 */
using System;
using System.Windows;

internal sealed class GeoPlotterMouseUpManager : WeakEventManager
{
    public GeoPlotterMouseUpManager()
    {
    }

    private static GeoPlotterMouseUpManager GetManager()
    {
        Type managerType = typeof(GeoPlotterMouseUpManager);
        GeoPlotterMouseUpManager manager = (GeoPlotterMouseUpManager)WeakEventManager.GetCurrentManager(managerType);
        if (manager == null)
        {
            manager = new GeoPlotterMouseUpManager();
            WeakEventManager.SetCurrentManager(managerType, manager);
        }
        return manager;
    }

    public static void AddPlotterListener(GeoPlotter source, IWeakEventListener listener)
    {
        GeoPlotterMouseUpManager.GetManager().ProtectedAddListener(source, listener);
    }

    public static void RemovePlotterListener(GeoPlotter source, IWeakEventListener listener)
    {
        GeoPlotterMouseUpManager.GetManager().ProtectedRemoveListener(source, listener);
    }

    /// <summary>
    /// The cast assumes a GeoPlotter; the public add and remove methods accept only that type.
    /// </summary>
    protected override void StartListening(object source)
    {
        (source as GeoPlotter).GeoPlotterVisualMouseUp = (DragHandler)Delegate.Combine((source as GeoPlotter).GeoPlotterVisualMouseUp, new DragHandler(this.OnGeoPlotterVisualMouseUp));
    }

    protected override void StopListening(object source)
    {
        (source as GeoPlotter).GeoPlotterVisualMouseUp = (DragHandler)Delegate.Remove((source as GeoPlotter).GeoPlotterVisualMouseUp, new DragHandler(this.OnGeoPlotterVisualMouseUp));
    }

    private void OnGeoPlotterVisualMouseUp(object sender, SampleEventArgs e)
    {
        // Delivery looks listeners up by sender, so they receive the event only when its sender is
        // the plotter they registered on.
        base.DeliverEvent(sender, e);
    }
}
