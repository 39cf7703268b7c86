/*
 * Weak event manager for the plotter's visual mouse-down event, so listeners can subscribe without
 * the plotter keeping them alive. One manager exists per thread and is created on first use. The
 * base class calls StartListening when a source gets its first listener and StopListening when it
 * loses its last, and the manager's own handler passes each event on to the listeners still alive.
 */
using System;
using System.Windows;

internal sealed class GeoPlotterMouseDownManager : WeakEventManager
{
  private static GeoPlotterMouseDownManager CurrentManager
  {
    get
    {
      Type manager_type = typeof(GeoPlotterMouseDownManager);
      GeoPlotterMouseDownManager manager = (GeoPlotterMouseDownManager)
                                    WeakEventManager.GetCurrentManager(manager_type);

      //
      // If there's no manager for this thread then create one,
      // and set it as the current manager.
      //
      if (manager == null)
      {
          manager = new GeoPlotterMouseDownManager();
          WeakEventManager.SetCurrentManager(manager_type, manager);
      }

      return manager;
    }
  }

  /// <summary>
  /// adds the necessary line to the proper event,
  /// retrieves the appropriate manager, and calls ProtectedAddListener
  /// </summary>
  public static void AddListener(GeoPlotter source, IWeakEventListener listener)
  {
    CurrentManager.ProtectedAddListener(source, listener);
  }

  /// <summary>
  /// adds the necessary line to the proper event,
  /// retrieves the appropriate manager, and calls ProtectedRemoveListener
  /// </summary>
  public static void RemoveListener(GeoPlotter source, IWeakEventListener listener)
  {
    CurrentManager.ProtectedRemoveListener(source, listener);
  }

  #region overrides

  protected override void StartListening(object source)
  {
    (source as GeoPlotter).GeoPlotterVisualMouseDown += this.OnGeoPlotterVisualMouseDown;
  }

  protected override void StopListening(object source)
  {
    (source as GeoPlotter).GeoPlotterVisualMouseDown -= this.OnGeoPlotterVisualMouseDown;
  }

  #endregion overrides

  private void OnGeoPlotterVisualMouseDown(object sender, SampleEventArgs e)
  {
    // Hands the event to every listener registered for this sender through their ReceiveWeakEvent.
    DeliverEvent(sender, e);
  }

}
