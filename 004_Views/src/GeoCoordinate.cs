/// <summary>
/// Holds a longitude and a latitude as doubles through method pairs. Both start at zero, and no
/// range is checked.
/// </summary>
public sealed class GeoCoordinate
{
    private double m_Longitude;
    private double m_Latitude;

    public GeoCoordinate()
    {
    }

    public double Longitude()
    {
        return m_Longitude;
    }

    public void Longitude(double value)
    {
        m_Longitude = value;
    }

    public double Latitude()
    {
        return m_Latitude;
    }

    public void Latitude(double value)
    {
        m_Latitude = value;
    }
}
