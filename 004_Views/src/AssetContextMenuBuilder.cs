/*
 * Builds the right-click menu for a map position. Items from the currently selected asset come
 * first, and items for the clicked coordinate are requested only when the selection yields
 * nothing. Both sources are virtual hooks that a subclass can override. The method returns null
 * instead of an empty menu.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using LorroZo.Core.Geo;
using System.Windows.Media;

public class AssetContextMenuBuilder
{
    protected IMenuItemProvider itemProvider;

    protected AssetSelectionManager selection;

    public AssetContextMenuBuilder(IMenuItemProvider itemProvider, AssetSelectionManager selectionManager)
    {
        this.itemProvider = itemProvider;
        this.selection = selectionManager;
    }

    /// <summary>
    /// Called only when the selected asset contributed no items. A null result is tolerated by
    /// BuildContextMenu.
    /// </summary>
    protected virtual IEnumerable<object> GetItemsAt(ContextMenu menu, GPSCoordinate coordinate)
    {
        return this.itemProvider.BuildContextMenuItems(menu, coordinate);
    }

    /// <summary>
    /// Returns an empty list, never null, when there is no selection manager or no selected asset,
    /// so the caller can simply count the added items.
    /// </summary>
    protected virtual IEnumerable<object> GetSelectedAssetItems(ContextMenu menu)
    {
        IEnumerable<object> result;
        if (this.selection != null && this.selection.SelectedAsset != null)
        {
            result = this.selection.SelectedAsset.GetContextMenuItems(menu);
        }
        else
        {
            result = new List<object>();
        }
        return result;
    }

    public virtual ContextMenu BuildContextMenu(GPSCoordinate coordinate)
    {
        // Styling is fixed here; only the font family name is read from the resource string table.
        ContextMenu contextMenu = new ContextMenu
        {
            Background = new SolidColorBrush
            {
                Color = Colors.White
            },
            HasDropShadow = false,
            FontSize = 14.0,
            Foreground = Brushes.DimGray,
            FontWeight = FontWeights.Bold,
            FontFamily = new FontFamily(ResourceStringLoader.GetString(535849890))
        };
        IEnumerable<object> assetItems = this.GetSelectedAssetItems(contextMenu);
        if (assetItems != null)
        {
            foreach (object item in assetItems)
            {
                contextMenu.Items.Add(item);
            }
        }
        // Coordinate items are a fallback. If the selected asset supplies even one item, the menu
        // has that single entry even when three map items lie at the clicked point.
        if (contextMenu.Items.Count == 0)
        {
            IEnumerable<object> positionItems = this.GetItemsAt(contextMenu, coordinate);
            if (positionItems != null)
            {
                foreach (object item in positionItems)
                {
                    contextMenu.Items.Add(item);
                }
            }
        }
        // Null means nothing should open, so callers must check for it before showing the menu.
        if (contextMenu.Items.Count != 0)
        {
            return contextMenu;
        }
        return null;
    }
}
