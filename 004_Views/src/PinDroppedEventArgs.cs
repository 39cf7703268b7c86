/*
 * Where a pin was dropped on the map.
 */
using System;

public sealed class PinDroppedEventArgs : EventArgs
{
    public PinDroppedEventArgs(double latitude, double longitude)
    {
        Latitude = latitude;
        Longitude = longitude;
    }

    public double Latitude { get; }

    public double Longitude { get; }
}
