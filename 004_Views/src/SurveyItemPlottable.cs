/*
 * The map elements of a survey's asset layers (the waypoint pins), kept in step with the layers and
 * ordered by the priority each layer was added with.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

public sealed class SurveyItemPlottable
{
    /// <summary>
    /// Maps each asset to the element made for it, so that removal and display updates can find it;
    /// an asset for which the factory returned null has no entry.
    /// </summary>
    private readonly Dictionary<Asset, MapElement> _byAsset = new Dictionary<Asset, MapElement>();

    public SurveyItemPlottable()
    {
    }

    public PrioritizedItems Elements { get; } = new PrioritizedItems();

    /// <summary>
    /// Raised when an element was added or removed or needs drawing again.
    /// </summary>
    public event EventHandler Changed;

    internal void AddWaypointCollectionPlotter(int priority, WaypointLayer layer)
    {
        foreach (Asset asset in layer.VisualAssets)
            Add(asset, priority);
        // The handlers stay attached and capture the layer and priority, so assets the layer gains
        // later join the elements at that same priority.
        layer.VisualAssets.CollectionChanged += (sender, e) => OnAssetsChanged(layer, priority, e);
        layer.VisualAssetCollectionAssetChanged += OnAssetChanged;
        layer.PropertyChanged += (sender, e) => Changed?.Invoke(this, EventArgs.Empty);
    }

    private void OnAssetsChanged(WaypointLayer layer, int priority, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            // A Reset carries no old items, so every tracked asset that the layer's collection no
            // longer contains is removed; ToList copies the keys first, because removing while
            // enumerating the dictionary would throw.
            foreach (Asset gone in _byAsset.Keys.Where(a => !layer.VisualAssets.Contains(a)).ToList())
                Remove(gone);
        }
        // Either item list may be null, and null counts as empty; for a Replace, the old element
        // goes before the new one is added.
        foreach (Asset asset in e.OldItems?.Cast<Asset>() ?? Enumerable.Empty<Asset>())
            Remove(asset);
        foreach (Asset asset in e.NewItems?.Cast<Asset>() ?? Enumerable.Empty<Asset>())
            Add(asset, priority);
        Changed?.Invoke(this, EventArgs.Empty);
    }

    private void OnAssetChanged(AssetLayerBase layer, Asset asset)
    {
        // An element being dragged keeps its display mode; otherwise the mode follows the asset's
        // selection. Changed is raised even for an asset with no element.
        if (_byAsset.TryGetValue(asset, out MapElement element) && element.DisplayMode != Asset.WaypointDisplayState.Dragging)
            element.DisplayMode = asset.IsSelected ? Asset.WaypointDisplayState.Selected : Asset.WaypointDisplayState.Normal;
        Changed?.Invoke(this, EventArgs.Empty);
    }

    private void Add(Asset asset, int priority)
    {
        MapElement element = MapElementFactory.CreateMapElement(asset, this);
        // The factory may return null, and then the asset is not tracked at all.
        if (element != null)
        {
            _byAsset[asset] = element;
            Elements.Add(element, priority);
        }
    }

    private void Remove(Asset asset)
    {
        // Removing an asset that is not tracked does nothing.
        if (_byAsset.TryGetValue(asset, out MapElement element))
        {
            _byAsset.Remove(asset);
            Elements.Remove(element);
        }
    }
}
