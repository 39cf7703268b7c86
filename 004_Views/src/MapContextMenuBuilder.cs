/// <summary>
/// The map's context menu builder: the asset menu builder, sealed, with both dependencies passed to
/// its base unchanged.
/// </summary>
public sealed class MapContextMenuBuilder : AssetContextMenuBuilder
{
    public MapContextMenuBuilder(IMenuItemProvider menuItemProvider, AssetSelectionManager selectionManager)
        : base(menuItemProvider, selectionManager)
    {
    }
}
