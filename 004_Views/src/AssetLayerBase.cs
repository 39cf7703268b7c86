/*
 * A map layer of assets: keeps them, and passes on each asset's request to be drawn again.
 */
using System.Collections.ObjectModel;
using LorroZo.Models;

public abstract class AssetLayerBase : ObservableBase
{
    protected AssetLayerBase()
    {
    }

    public ObservableCollection<Asset> VisualAssets { get; } = new ObservableCollection<Asset>();

    /// <summary>
    /// Called with the layer and the asset when an asset of the layer needs drawing again.
    /// </summary>
    public StatusChangedHandler VisualAssetCollectionAssetChanged;

    public virtual GeographicExtent Extent => null;

    /// <summary>
    /// Adds an asset to the layer.
    /// </summary>
    public void AddVisualAsset(Asset asset)
    {
        asset.VisualAssetChanged += OnAssetChanged;
        VisualAssets.Add(asset);
    }

    public void RemoveVisualAsset(Asset asset)
    {
        asset.VisualAssetChanged -= OnAssetChanged;
        VisualAssets.Remove(asset);
    }

    private void OnAssetChanged(Asset asset)
    {
        VisualAssetCollectionAssetChanged?.Invoke(this, asset);
    }
}
