/*
 * Wraps a map tile's image in an ImageBrush for binding. If the tile already has its image at
 * construction the brush uses it at once; otherwise it listens to the tile's property changes,
 * takes the image when it appears, optionally fades it in, and stops listening. Opacity is
 * mirrored onto the brush.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Animation;

public sealed class TileBrush : ObservableBase
{
  #region Bindable Properties
  public MapTile Tile { get; private set; }
  #endregion

  #region Private Members
  private bool animateOpacity;
  private ImageBrush brush;
  private double opacity = 1;
  #endregion

  #region Constructors
  internal TileBrush(MapTile tile)
  {
    this.SetBrush(new ImageBrush());

    this.Tile = tile;
    // Only a tile without an image yet is listened to, so AnimateOpacity has an effect only if it
    // is set before the image arrives.
    if (tile.ImageSource != null)
      this.GetBrush().ImageSource = tile.ImageSource;
    else
      tile.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(tile_PropertyChanged);
  }
  #endregion

  #region Bindable Properties
  public bool AnimateOpacity
  {
    get
    { return this.animateOpacity; }
    set
    { this.animateOpacity = value; }
  }

  public double Opacity
  {
    get { return this.opacity; }
    set
    {
      this.opacity = value;
      this.GetBrush().Opacity = value;
    }
  }
  #endregion

  #region Private Methods
  private void tile_PropertyChanged(object sender, EventArgs e)
  {
    if (this.Tile.ImageSource != null)
    {
      if (this.AnimateOpacity)
      {
        this.GetBrush().Opacity = 0;
        this.GetBrush().BeginAnimation(Brush.OpacityProperty, this.BuildFadeInAnimation());
      }

      // The fade uses FillBehavior.Stop, so when the 0.5 s animation ends the brush falls back to
      // this base value; setting it here leaves the brush at Opacity rather than 0.
      this.GetBrush().Opacity = this.Opacity;
      this.GetBrush().ImageSource = this.Tile.ImageSource;
      this.Tile.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(tile_PropertyChanged);
    }
  }
  #endregion

  internal ImageBrush GetBrush() { return this.brush; }

  private void SetBrush(ImageBrush value) { this.brush = value; }

  private DoubleAnimation BuildFadeInAnimation()
  {
    return new DoubleAnimation()
    {
      From = 0,
      To = this.Opacity,
      Duration = TimeSpan.FromSeconds(.5),
      FillBehavior = FillBehavior.Stop
    };
  }
}
