/*
 * Chart asset for one waypoint that can be dragged, selected, multi-selected and hovered. It
 * raises VisualAssetChanged when the waypoint or its collection reports a "Selected" change. It
 * tests containment by the waypoint's latitude and longitude and hands refresh and context-menu
 * requests to the waypoint view model.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using LorroZo.Models;

public sealed class WaypointAsset : Asset
{
  private WaypointViewModel waypointViewModel;
  private readonly WeakEventForwarder<PropertyChangedEventArgs> waypointListener;
  private readonly WeakEventForwarder<PropertyChangedEventArgs> collectionListener;

  public WaypointAsset(WaypointViewModel wpt)
  {
    this.Waypoint = wpt;
    this.Waypoint.PropertyChanged += new PropertyChangedEventHandler(waypoint_PropertyChanged);

    // The weak event manager holds listeners weakly, so these forwarders are kept in readonly
    // fields for the life of the visual.
    this.waypointListener = new WeakEventForwarder<PropertyChangedEventArgs>(this.waypoint_PropertyChanged);
    PropertyChangedEventManager.AddListener(this.Waypoint, this.waypointListener, string.Empty);

    this.collectionListener = new WeakEventForwarder<PropertyChangedEventArgs>(this.waypoint_PropertyChanged);
    // Overload resolution binds this to the PropertyChangedEventArgs handler, so only a "Selected"
    // change on the collection raises VisualAssetChanged.
    PropertyChangedEventManager.AddListener(wpt.WaypointCollectionViewModel, this.collectionListener, string.Empty);

    this.CanDrag = true;
    this.CanSelect = true;
    this.CanMultiSelect = true;
    this.CanMouseOver = true;
  }

  public WaypointViewModel Waypoint
  {
    get { return waypointViewModel; }
    set
    {
      waypointViewModel = value;
      Model = value;
    }
  }

  private void waypoint_PropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    if (e.PropertyName == "Selected" && VisualAssetChanged != null)
    {
      VisualAssetChanged(this);
    }
  }

  private void waypoint_PropertyChanged(object sender, System.EventArgs e)
  {
    if (VisualAssetChanged != null)
    {
      VisualAssetChanged(this);
    }
  }

  public override bool ContainsExtent(GeographicExtent Extent)
  {
    // A null extent counts as not containing the waypoint.
    if (Extent != null && Extent.Contains(this.Waypoint.Model.Latitude, this.Waypoint.Model.Longitude))
    {
      return true;
    }
    return false;
  }

  public override void Refresh()
  {
    this.Waypoint.BringModelIntoView();
  }

  public override IEnumerable<object> GetContextMenuItems(ContextMenu menu)
  {
    return this.Waypoint.BuildContextMenu(menu, null);
  }
}
