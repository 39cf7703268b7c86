/*
 * Builds context-menu items for a GPS location, given the WPF ContextMenu that will hold them.
 */
using LorroZo.Core.Geo;
using System.Collections.Generic;
using System.Windows.Controls;

public interface IMenuItemProvider
{
    IEnumerable<object> BuildContextMenuItems(ContextMenu ContextMenu, GPSCoordinate location);
}
