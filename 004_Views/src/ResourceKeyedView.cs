/// <summary>
/// Graphics exception whose message text is loaded from the resource strings by numeric key.
/// </summary>
public sealed class ResourceKeyedView : GraphicsException
{
  public ResourceKeyedView()
    : base(ResourceStringLoader.GetString(535834816))
  {
  }
}
