/*
 * Begins getting the given display tiles, with a separate call to cancel that work.
 */
using System.Collections.Generic;

public interface ITileFetcher
{
    void BeginGetTiles(IEnumerable<MapTile> displayTiles);
    void CancelGetTiles();
}
