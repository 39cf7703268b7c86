/*
 * Describes one web map tile by zoom level, column and row, and works out the longitude and
 * latitude range it covers. It wraps the column into range and holds the tile's source Uri, a
 * loaded flag and its bitmap, whose changes are announced through ObservableBase.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using LorroZo.Models;
using LorroZo.ViewModels;

public abstract class MapTile : ObservableBase
{
    public readonly int ZoomLevel;
    public readonly int TileX;
    public readonly int TileY;
    private Uri uri;
    private bool loaded;
    private BitmapImage imageSource;

    public MapTile(int zoomLevel, int tileX, int tileY)
    {
        ZoomLevel = zoomLevel;
        TileX = tileX;
        TileY = tileY;
    }

    public int XIndex
    {
        // Wraps TileX into 0 to 2^ZoomLevel − 1 even for negative values: at zoom 2, TileX −1
        // gives (−1 + 4) % 4 = 3 and TileX 5 gives (1 + 4) % 4 = 1.
        get => ( TileX % (1 << ZoomLevel) + (1 << ZoomLevel) ) % (1 << ZoomLevel);
    }

    public Uri Uri
    {
        get => this.uri;
        set => this.uri = value;
    }

    public bool Loaded
    {
        get => this.loaded;
        set => this.loaded = value;
    }

    public GeographicExtent Extent
    {
        get
        {
            // Longitude is linear in the column and latitude comes from atan(sinh(y)), with row 0
            // at the top; at zoom 1, tile (1, 0) spans longitude 0 to 180 and latitude 0 to about
            // 85.05.
            double lat1 = Math.PI - (2.0 * Math.PI) * (double)TileY / Math.Pow(2.0, (double)ZoomLevel);
            double lat2 = Math.PI - (2.0 * Math.PI) * (double)(TileY + 1) / Math.Pow(2.0, (double)ZoomLevel);
            return new GeographicExtent()
            {
                MinLongitude = (double)TileX / Math.Pow(2.0, (double)ZoomLevel) * 360.0 - 180.0,
                MaxLatitude = (180.0 / Math.PI) * Math.Atan(Math.Sinh(lat1)),
                MaxLongitude = ((double)(TileX + 1) / Math.Pow(2.0, (double)ZoomLevel) * 360.0 - 180.0),
                MinLatitude = (180.0 / Math.PI) * Math.Atan(Math.Sinh(lat2))
            };
        }
    }
    public BitmapImage ImageSource
    {
        get => this.imageSource;
        private set
        {
            this.imageSource = value;
            RaisePropertyChanged(ResourceStringLoader.GetString(535848006));
        }
    }

    /// <summary>
    /// An image that is not a BitmapImage is stored as null.
    /// </summary>
    public void SetImage(System.Windows.Media.ImageSource image, bool fromCache) => this.ImageSource = image as BitmapImage;

    /// <summary>
    /// Uris are compared as strings only when both tiles have one; otherwise zoom and coordinates
    /// decide alone.
    /// </summary>
    public virtual bool IsSameTile(MapTile other)
    {
        bool sameUri = true;
        if (Uri != null && other.Uri != null)
            sameUri = Uri.ToString() == other.Uri.ToString();
        return ZoomLevel == other.ZoomLevel && TileX == other.TileX && TileY == other.TileY && sameUri;
    }
}
