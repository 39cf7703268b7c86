/*
 * Fetches the pictures of map tiles: from the tile cache when it holds a tile's address, else by
 * downloading the address on a background thread and keeping the bytes in the cache. Each picture goes
 * to its tile on the UI thread. A new request cancels the one before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Caching;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using GalteZo.MapTiles;

public sealed class MapTileLoader : ITileFetcher
{
    private readonly ObjectCache _cache;
    private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
    private CancellationTokenSource _cancel = new CancellationTokenSource();

    public MapTileLoader(TileSource source, ObjectCache cache)
    {
        TileSource = source;
        _cache = cache;
    }

    public TileSource TileSource { get; }

    public void BeginGetTiles(IEnumerable<MapTile> displayTiles)
    {
        CancellationToken token = _cancel.Token;
        List<MapTile> tiles = displayTiles.Where(t => t.Uri != null && t.ImageSource == null).ToList();
        Task.Run(() =>
        {
            foreach (MapTile tile in tiles)
            {
                if (token.IsCancellationRequested)
                    return;
                string key = tile.Uri.ToString();
                byte[] bytes = _cache.Get(key) as byte[];
                bool fromCache = bytes != null;
                try
                {
                    if (!fromCache)
                    {
                        using (var client = new WebClient())
                            bytes = client.DownloadData(tile.Uri);
                        _cache.Set(key, bytes, new CacheItemPolicy { AbsoluteExpiration = DateTimeOffset.UtcNow.AddDays(30) });
                    }
                    BitmapImage image = Decode(bytes);
                    _dispatcher.BeginInvoke(new Action(() => tile.SetImage(image, fromCache)));
                }
                catch (Exception)
                {
                    // a tile that cannot be had stays empty
                }
            }
        }, token);
    }

    public void CancelGetTiles()
    {
        _cancel.Cancel();
        _cancel = new CancellationTokenSource();
    }

    private static BitmapImage Decode(byte[] bytes)
    {
        var image = new BitmapImage();
        image.BeginInit();
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.StreamSource = new MemoryStream(bytes);
        image.EndInit();
        image.Freeze();
        return image;
    }
}
