/*
 * Layer of Mercator visual components that are read by index and cleared, with an extent, an
 * extent-provider flag and change notification.
 */
using LorroZo.Models;
using System.ComponentModel;

public interface IGeoVisualLayer : IVisualComponentNotifier, INotifyPropertyChanged
{
    int VisualComponentCount { get; }

    MercatorVisualBase GetVisualComponent(int index);

    void ClearVisualComponents();

    GeographicExtent Extent { get; }

    bool ExtentProvider { get; }
}
