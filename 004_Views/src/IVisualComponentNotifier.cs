/// <summary>
/// Exposes two settable delegate properties, one for item changes and one for component changes,
/// instead of events.
/// </summary>
public interface IVisualComponentNotifier
{
    ItemChangedHandler VisualComponentItemChangedEvent { get; set; }

    ComponentsChangedHandler VisualComponentsChangedEvent { get; set; }
}
