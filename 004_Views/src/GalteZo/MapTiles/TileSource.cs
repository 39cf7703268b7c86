/*
 * Base for map tile providers: each subclass fixes an eMapTileSource at construction, names a
 * license file and gives tile addresses by overriding URI.
 */
using System;
using System.Collections.Generic;

namespace GalteZo.MapTiles
{
    public abstract class TileSource
    {
        public readonly eMapTileSource Source;

        protected TileSource(eMapTileSource source)
        {
            Source = source;
        }

        #region TileSource Members

        public abstract string MapLicenseFileName { get; }

        #endregion

        protected virtual Uri URI(int x, int y, int zoomLevel)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// By default yields a single tile keyed by source, zoom level and x, y, with its address
        /// from URI; optimum_zoom is not used here.
        /// </summary>
        public virtual List<MapTile> TilesForPosition(int x, int y, int zoomLevel,int optimum_zoom)
        {
            return new List<MapTile>()
                       {
                           new TileKey(Source,zoomLevel,x,y) {Uri = URI(x, y, zoomLevel)}
                       };
        }
    }
}
