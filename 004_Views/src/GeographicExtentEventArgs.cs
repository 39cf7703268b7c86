/*
 * Event data carrying a geographic extent, set through the public Extent field.
 */
using System;
using LorroZo.Models;

public sealed class GeographicExtentEventArgs : EventArgs
{
  public GeographicExtent Extent;
  public GeographicExtentEventArgs()
    : base()
  {
  }
}
