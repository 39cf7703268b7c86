/// <summary>
/// Tile grid coordinates, with validity kept as the int 1 or 0 and a private int always set to
/// zero.
/// </summary>
public struct TileIndex
{
    public int Y;
    public int X;
    public int IsValid;
    private int reserved;
    
    public TileIndex(int x, int y, bool isValid)
    {
        X = x;
        Y = y;
        if (isValid)
        {
            IsValid = 1;
        }
        else
        {
            IsValid = 0;
        }
        reserved = 0;
    }
}
