using System.Collections.Generic;
using System.ComponentModel;
using Xunit;

public class MapEventTests
{
    private sealed class Item : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void Change(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    // The weak event managers deliver to the listeners of the sender, so an item change must come
    // from the list (Mono's WeakEventManager is not implemented, so the manager itself can't run here).
    [Fact]
    public void ItemChangeComesFromTheListWhileTheItemIsHeld()
    {
        var list = new ObservableList<Item>();
        var item = new Item();
        list.Add(item);
        var heard = new List<object>();
        list.ItemChanged += (sender, e) => heard.Add(new[] { sender, e.GetValue(), e.PropertyName });

        item.Change("Latitude");
        list.Remove(item);
        item.Change("Latitude");

        Assert.Equal(new object[] { new object[] { list, item, "Latitude" } }, heard);
    }
}
