/*
 * Keeps at most one ruler component on a chart layer and reports it through two delegate hooks.
 * UpdateEndpoints drives everything: the first start point creates the ruler and announces it as
 * added, later calls move its ends and announce an item change, and a null start point announces
 * the ruler as removed and drops it. The layer never supplies the chart extent.
 */
using System;
using System.ComponentModel;
using System.Windows;

public sealed class RulerVisual : ObservableBase, IVisualComponentNotifier, IGeoVisualLayer, INotifyPropertyChanged
{
  private Point? start;
  private Point? end;
  private bool alternateStyle;
  private RulerComponent ruler;
  private ItemChangedHandler visualComponentItemChangedEvent;
  private ComponentsChangedHandler visualComponentsChangedEvent;

  public RulerVisual(bool alternateStyle = false)
  {
    this.alternateStyle = alternateStyle;
  }

  #region Bindable Properties
  public bool ExtentProvider { get { return false; } }

  public ItemChangedHandler VisualComponentItemChangedEvent
  {
    get { return this.visualComponentItemChangedEvent; }
    set { this.visualComponentItemChangedEvent = value; }
  }

  public ComponentsChangedHandler VisualComponentsChangedEvent
  {
    get { return this.visualComponentsChangedEvent; }
    set { this.visualComponentsChangedEvent = value; }
  }
  #endregion

  #region Public Methods
  /// <summary>
  /// Builds a new ruler from the stored points and announces it with the ruler as the first
  /// argument; with no start point it does nothing.
  /// </summary>
  public void ClearVisualComponents()
  {
    if (this.start.HasValue)
    {
      this.ruler = new RulerComponent(this.start.Value, this.end, this.alternateStyle);
      if (VisualComponentsChangedEvent != null)
      {
        VisualComponentsChangedEvent(this, new ComponentInfo(this.ruler, null));
      }
    }
  }


  /// <summary>
  /// The layer supplies no extent.
  /// </summary>
  public LorroZo.Models.GeographicExtent Extent => null;

  public int VisualComponentCount
  {
    get
    {
      if (this.ruler != null)
      {
        return 1;
      }
      return 0;
    }
  }

  /// <summary>
  /// Index 0 returns the ruler, or null if there is none; any other index throws.
  /// </summary>
  public MercatorVisualBase GetVisualComponent(int index)
  {
    if (index == 0)
    {
      return this.ruler;
    }
    throw new Exception("The SatelliteCircle has only one component");

  }

  public void UpdateEndpoints(Point? start, Point? end)
  {
    this.start = start;
    this.end = end;

    // The removal notice passes the old ruler as the second argument, the slot that holds null
    // when a ruler is added.
    if (!start.HasValue && this.ruler != null)
    {
      VisualComponentsChangedEvent(this, new ComponentInfo(null, this.ruler));
      this.ruler = null;
      this.start = null;
      return;
    }
    else if (start.HasValue && this.ruler == null)
    {
      this.ClearVisualComponents();
      return;
    }
    else
    {
      if (this.ruler != null)
      {
        this.ruler.Start = this.start.Value;
        if (this.end.HasValue)
        {
          this.ruler.End = this.end.Value;
        }
        else
        {
          // With no end point the ruler collapses onto its start and has zero length.
          this.ruler.End = this.ruler.Start;
        }
        VisualComponentItemChangedEvent(this, new AssetsChangedEventArgs(this.ruler));
      }
    }
  }
  #endregion
}
