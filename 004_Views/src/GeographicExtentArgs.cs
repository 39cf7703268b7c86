/*
 * Event data carrying a geographic extent, which stays null until a sender sets it.
 */
using LorroZo.Models;
using System;

public sealed class GeographicExtentArgs : EventArgs
{
    public GeographicExtent Extent = null;
}
