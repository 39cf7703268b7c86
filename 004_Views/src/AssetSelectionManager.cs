/*
 * Keeps a single selected map asset and keeps each asset's own selected flag in step with it.
 * SelectAsset is the only way to change the selection, and every change raises a property-changed
 * notification. The asset's SetSelected result decides whether it is recorded as selected.
 * SelectedAssets is a separate list that this class only stores and announces.
 */
using System.Collections.Generic;

public sealed class AssetSelectionManager : ObservableBase
{
    private Asset selectedAsset;

    private List<Asset> selectedAssets;

    public AssetSelectionManager()
    {
    }

    public Asset SelectedAsset
    {
        get
        {
            return this.selectedAsset;
        }
        private set
        {
            this.selectedAsset = value;
            this.RaisePropertyChanged(ResourceStringLoader.GetString(535850950));
        }
    }

    public List<Asset> SelectedAssets
    {
        get
        {
            return this.selectedAssets;
        }
        set
        {
            this.selectedAssets = value;
            this.RaisePropertyChanged(ResourceStringLoader.GetString(535850994));
        }
    }

    /// <summary>
    /// Null clears the selection. Passing the current asset again clears it only when toggle is
    /// true and otherwise does nothing. Switching deselects the old asset first, then records the
    /// new one if it accepts.
    /// </summary>
    public void SelectAsset(Asset asset, bool toggle)
    {
        if (asset == null)
        {
            if (this.SelectedAsset != null)
            {
                this.SelectedAsset.SetSelected(false);
            }
            this.SelectedAsset = null;
            return;
        }
        if (this.SelectedAsset == asset)
        {
            if (this.SelectedAsset != null && toggle)
            {
                this.SelectedAsset = null;
                asset.SetSelected(false);
            }
            return;
        }
        if (asset != null)
        {
            // An asset whose SetSelected(true) returns false is not recorded, so with nothing
            // selected beforehand the selection stays empty.
            if (this.SelectedAsset == null && asset.SetSelected(true))
            {
                this.SelectedAsset = asset;
                return;
            }
            if (this.SelectedAsset != null)
            {
                this.SelectedAsset.SetSelected(false);
                this.SelectedAsset = null;
                if (asset.SetSelected(true))
                {
                    this.SelectedAsset = asset;
                }
            }
        }
    }
}
