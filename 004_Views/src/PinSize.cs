/*
 * Size of the waypoint pins on the map.
 */
public enum PinSize
{
    Small,
    Large
}
