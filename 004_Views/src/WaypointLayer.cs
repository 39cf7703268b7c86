using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using LorroZo.Models;

/// <summary>
/// Keeps one visual per waypoint in step with the view model's waypoint collection, and passes on
/// extent and item changes through weak subscriptions so the view model does not keep the layer
/// alive.
/// </summary>
internal sealed class WaypointLayer : AssetLayerBase
{
    WaypointLayer2 _waypoints;

    /// <summary>
    /// Weak event managers hold their listeners only weakly, so each forwarder is stored in a field
    /// to keep it alive for as long as the layer lives.
    /// </summary>
    readonly WeakEventForwarder<PropertyChangedEventArgs> weaksubscription;
    readonly WeakEventForwarder<EventArgs> _wChanged;
    readonly WeakEventForwarder<NotifyCollectionChangedEventArgs> _wcol;
    readonly WeakEventForwarder<ValueChangedEventArgs> _wAssetChanged;

    public WaypointLayer(WaypointLayer2 viewModel)
    {
        this.WaypointViewModel = viewModel;

        weaksubscription = new WeakEventForwarder<PropertyChangedEventArgs>(onWaypointViewModelPropertyChanged);
        PropertyChangedEventManager.AddListener(this.WaypointViewModel, weaksubscription, string.Empty);

        _wChanged = new WeakEventForwarder<EventArgs>(onWaypointsReset);
        CollectionEventHelper<WaypointViewModel>.AddListener(WaypointViewModel.Waypoints, _wChanged);

        _wcol = new WeakEventForwarder<NotifyCollectionChangedEventArgs>(onWaypointViewModelWaypointsChanged);
        CollectionChangedEventManager.AddListener(WaypointViewModel.Waypoints, _wcol);

        _wAssetChanged = new WeakEventForwarder<ValueChangedEventArgs>(onWaypointViewModelAssetChanged);
        WeakCollectionEventManager<WaypointViewModel>.AddListener(WaypointViewModel.Waypoints, _wAssetChanged);

        // Visuals for waypoints that already exist are created once, after all subscriptions are
        // in place.
        onWaypointsChanged();
    }

    public WaypointLayer2 WaypointViewModel { get => _waypoints; private set => _waypoints = value; }

    void onWaypointsChanged()
    {
        foreach (WaypointViewModel item in WaypointViewModel.Waypoints)
            ChangeCenter(new WaypointVisual(item));
    }

    /// <summary>
    /// The extent comes straight from the model, so it is never cached here.
    /// </summary>
    public override GeographicExtent Extent => WaypointViewModel.Model.Extent;


    void onWaypointViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // The view model's Extent change is raised again under the same name, so anything bound to
        // the layer's extent refreshes.
        if (e.PropertyName == "Extent")
        {
            RaisePropertyChanged("Extent");
            return;
        }
        // The display options are passed on as well, so the map draws the pins again at once.
        if (e.PropertyName == "ShowWaypoints" || e.PropertyName == "ShowLabels" || e.PropertyName == "PinSize")
            RaisePropertyChanged(e.PropertyName);
    }

    void onWaypointsReset(object sender, EventArgs e)
    {
        // A reset drops every visual.
        VisualAssets.Clear();
    }

    void onWaypointViewModelWaypointsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Removed waypoints are matched to their visuals by reference to the model.
        if (e.OldItems != null)
            foreach (WaypointViewModel w in e.OldItems)
            {
                var search = VisualAssets.FirstOrDefault(i => i.Model == w);
                if (search != null)
                    RemoveVisualAsset(search);
            }

        // A replace carries both old and new items, so it is handled by this removal and the
        // following add.
        if (e.NewItems != null)
            foreach (WaypointViewModel item in e.NewItems)
                ChangeCenter(new WaypointVisual(item));
    }

    void onWaypointViewModelAssetChanged(object sender, ValueChangedEventArgs e)
    {
        // The visual is found by comparing each model with the changed item; changes from waypoints
        // without a visual, or with no subscriber, are ignored.
        var search = VisualAssets.FirstOrDefault(i => i.Model == e.GetValue());
        if (search != null && VisualAssetCollectionAssetChanged != null)
            VisualAssetCollectionAssetChanged(this, search);
    }

}
