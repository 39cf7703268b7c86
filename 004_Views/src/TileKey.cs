/*
 * Pairs a map tile position with the source it came from, so tiles from different sources never
 * count as the same.
 */
using GalteZo.MapTiles;

/// <summary>
/// Identifies a map tile together with the source it comes from.
/// </summary>
public sealed class TileKey : MapTile
{
    public readonly eMapTileSource Source;

    public TileKey(eMapTileSource source, int zoom, int x, int y)
        : base(zoom, x, y)
    {
        Source = source;
    }

    public bool IsSameTile(TileKey other)
    {
        // Adds the source test on top of the base comparison; a null other throws when Source is
        // read.
        return this.Source == other.Source && base.IsSameTile(other);
    }
}
