/// <summary>
/// A TextResourceEntry made with one fixed resource string.
/// </summary>
public sealed class OverlayDescriptorFive : TextResourceEntry
{
    public OverlayDescriptorFive() : base(ResourceStringLoader.GetString(535840173))
    { }
}
