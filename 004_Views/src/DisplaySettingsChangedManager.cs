/*
 * Relays the workspace's display-settings change to WPF weak listeners, so subscribers can be
 * collected without unsubscribing. All listeners share one null source. WeakEventManager calls
 * StartListening when the first listener is added and StopListening after the last is removed.
 * Those calls hook and unhook the single TrackWorkspace instance's delegate.
 */
using System;
using System.Windows;
using Views;

internal sealed class DisplaySettingsChangedManager : WeakEventManager
{
    public DisplaySettingsChangedManager()
    {
    }

    /// <summary>
    /// One manager per type is kept in WeakEventManager's current-manager table and created on
    /// first use.
    /// </summary>
    private static DisplaySettingsChangedManager GetManager()
    {
        Type managerType = typeof(DisplaySettingsChangedManager);
        DisplaySettingsChangedManager manager = (DisplaySettingsChangedManager)WeakEventManager.GetCurrentManager(managerType);
        if (manager == null)
        {
            manager = new DisplaySettingsChangedManager();
            WeakEventManager.SetCurrentManager(managerType, manager);
        }
        return manager;
    }

    public static void AddListener(IWeakEventListener listener)
    {
        DisplaySettingsChangedManager.GetManager().ProtectedAddListener(null, listener);
    }

    public static void RemoveListener(IWeakEventListener listener)
    {
        DisplaySettingsChangedManager.GetManager().ProtectedRemoveListener(null, listener);
    }

    protected override void StartListening(object source)
    {
        TrackWorkspace trackWorkspace = TrackWorkspace.Instance;
        trackWorkspace.DisplaySettingsChanged = (SettingChangedHandler)Delegate.Combine(trackWorkspace.DisplaySettingsChanged, new SettingChangedHandler(this.OnDisplaySettingsChanged));
    }

    protected override void StopListening(object source)
    {
        TrackWorkspace trackWorkspace = TrackWorkspace.Instance;
        // Removing a newly built delegate works because delegate equality compares target and
        // method.
        trackWorkspace.DisplaySettingsChanged = (SettingChangedHandler)Delegate.Remove(trackWorkspace.DisplaySettingsChanged, new SettingChangedHandler(this.OnDisplaySettingsChanged));
    }

    private void OnDisplaySettingsChanged(object sender, EventArgs e)
    {
        // The null source must match the one used in AddListener, or the lookup finds no
        // listeners.
        base.DeliverEvent(null, e);
    }
}
