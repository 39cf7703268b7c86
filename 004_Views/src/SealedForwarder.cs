/// <summary>
/// Seals the asset menu builder and passes both dependencies to its base unchanged.
/// </summary>
public sealed class SealedForwarder : AssetContextMenuBuilder
{
    public SealedForwarder(IMenuItemProvider menuItemProvider, AssetSelectionManager selectionManager)
        : base(menuItemProvider, selectionManager)
    {
    }
}
