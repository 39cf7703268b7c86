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
    WaypointCollectionViewModel _waypointCollectionViewModel;

    /// <summary>
    /// Weak event managers hold their listeners only weakly, so each forwarder is stored in a field
    /// to keep it alive for as long as the layer lives.
    /// </summary>
    readonly WeakEventForwarder<PropertyChangedEventArgs> _propertyListener;
    readonly WeakEventForwarder<EventArgs> _resetListener;
    readonly WeakEventForwarder<NotifyCollectionChangedEventArgs> _collectionListener;
    readonly WeakEventForwarder<ValueChangedEventArgs> _itemListener;

    public WaypointLayer(WaypointCollectionViewModel viewModel)
    {
        this.WaypointCollectionViewModel = viewModel;

        _propertyListener = new WeakEventForwarder<PropertyChangedEventArgs>(onCollectionViewModelPropertyChanged);
        PropertyChangedEventManager.AddListener(this.WaypointCollectionViewModel, _propertyListener, string.Empty);

        _resetListener = new WeakEventForwarder<EventArgs>(onWaypointsReset);
        CollectionResetEventManager<WaypointViewModel>.AddListener(WaypointCollectionViewModel.Waypoints, _resetListener);

        _collectionListener = new WeakEventForwarder<NotifyCollectionChangedEventArgs>(onWaypointsCollectionChanged);
        CollectionChangedEventManager.AddListener(WaypointCollectionViewModel.Waypoints, _collectionListener);

        _itemListener = new WeakEventForwarder<ValueChangedEventArgs>(onWaypointChanged);
        WeakCollectionEventManager<WaypointViewModel>.AddListener(WaypointCollectionViewModel.Waypoints, _itemListener);

        // Visuals for waypoints that already exist are created once, after all subscriptions are
        // in place.
        createWaypointVisuals();
    }

    public WaypointCollectionViewModel WaypointCollectionViewModel { get => _waypointCollectionViewModel; private set => _waypointCollectionViewModel = value; }

    void createWaypointVisuals()
    {
        foreach (WaypointViewModel item in WaypointCollectionViewModel.Waypoints)
            AddVisualAsset(new WaypointAsset(item));
    }

    /// <summary>
    /// The extent comes straight from the model, so it is never cached here.
    /// </summary>
    public override GeographicExtent Extent => WaypointCollectionViewModel.Model.Extent;


    void onCollectionViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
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

    void onWaypointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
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
                AddVisualAsset(new WaypointAsset(item));
    }

    void onWaypointChanged(object sender, ValueChangedEventArgs e)
    {
        // The visual is found by comparing each model with the changed item; changes from waypoints
        // without a visual, or with no subscriber, are ignored.
        var search = VisualAssets.FirstOrDefault(i => i.Model == e.GetValue());
        if (search != null && VisualAssetCollectionAssetChanged != null)
            VisualAssetCollectionAssetChanged(this, search);
    }

}
