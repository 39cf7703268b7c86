/*
 * Where a pin was dropped on the map.
 */
using System;

public sealed class LoadInfo : EventArgs
{
    public LoadInfo(double latitude, double longitude)
    {
        Latitude = latitude;
        Longitude = longitude;
    }

    public double Latitude { get; }

    public double Longitude { get; }
}
