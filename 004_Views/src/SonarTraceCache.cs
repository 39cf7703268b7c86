/*
 * Reads depth traces for sonar log segments and caches the smoothed result per segment. Both
 * public methods follow one path: a loader for the segment's channel returns its raw bytes, a
 * channel-specific reader pulls pings from them one by one, and only pings on the segment's own
 * channel become points, with time in milliseconds as X. GetSmoothedPoints then runs depths
 * through a bottom detector, a jump limiter and an optional moving average, and keeps the list
 * until a recalc is requested.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LorroZo.Core;
using LorroZo.FileHandling.NativeImporters;
using LorroZo.FileHandling.Sonar;
using LorroZo.Models.Sonar;

internal sealed class SonarTraceCache
{
  private Dictionary<eSonarType, SonarFileImageLoader> sonarLoaders;
  private Dictionary<SonarFileIndexEntry, List<System.Windows.Point>> monoBathy;

  public SonarTraceCache()
  {

  }

  private Dictionary<eSonarType, SonarFileImageLoader> _sonarLoaders
  {
    get
    {
      if (this.sonarLoaders == null)
      {
        this.sonarLoaders = new Dictionary<eSonarType, SonarFileImageLoader>();
      }
      return this.sonarLoaders;
    }
  }

  private Dictionary<SonarFileIndexEntry, List<System.Windows.Point>> _monoBathy
  {
    get
    {
      if (this.monoBathy == null)
      {
        this.monoBathy = new Dictionary<SonarFileIndexEntry, List<System.Windows.Point>>();
      }
      return this.monoBathy;
    }
  }

  /// <summary>
  /// Loaders are kept per channel, not per file: the file name passed with the first request for a
  /// channel is the one its loader is built with.
  /// </summary>
  private SonarFileImageLoader _getSonarLoaderFor(eSonarType sonarType, string file_name)
  {
    if (this._sonarLoaders.ContainsKey(sonarType))
    {
      return this._sonarLoaders[sonarType];
    }
    this._sonarLoaders[sonarType] = new SonarFileImageLoader(sonarType, file_name);
    return this._sonarLoaders[sonarType];
  }

  /// <summary>
  /// Picks the reader by channel family; a channel not listed here gets null.
  /// </summary>
  private native_sonar_log_reader build_reader_for(SonarFileIndexEntry file)
  {
    switch (file.channel)
    {
      case eSonarType.HumminbirdDown:
      case eSonarType.HumminbirdDownSI:
      case eSonarType.HumminbirdLSI:
      case eSonarType.HumminbirdMSI:
      case eSonarType.HumminbirdSideScan:
        return new native_hb_log_reader(file.file_name, 1500);
      case eSonarType.LowrancePortSideScan:
      case eSonarType.LowranceStbdSideScan:
      case eSonarType.LowrancePrimary:
      case eSonarType.LowranceSecondary:
        return new native_sl2_log_reader(file.file_index);
      case eSonarType.RawDownStructure:
        if (Path.GetExtension(file.file_name).ToLower() != ".slg")
          return new native_sl2_log_reader(file.file_index);
        return new native_slg_log_reader(file.file_name, 0);
      default:
        return null;
    }
  }

  /// <summary>
  /// Raw depths with no caching: every call reloads and rereads the segment.
  /// </summary>
  public List<System.Windows.Point> LoadPingPoints(SonarFileIndexEntry file)
  {
    SonarFileImageLoader loader = this._getSonarLoaderFor(file.channel, file.file_name);
    byte[] data = loader.load_segment_bytes(file);
    native_sonar_log_reader reader = this.build_reader_for(file);
    List<System.Windows.Point> returned = new List<System.Windows.Point>();
    using (BinaryReader bin = new BinaryReader(new MemoryStream(data)))
    {
      while (bin.BaseStream.Position < bin.BaseStream.Length)
      {
        ping_data ping = reader.get_ping(bin);
        if (ping == null) continue;
        else if (ping.channel != file.channel) continue;
        returned.Add(new System.Windows.Point(ping.time_ms, ping.depth_m));
      }
    }
    return returned;
  }


  public List<System.Windows.Point> GetSmoothedPoints(SonarFileIndexEntry file, BottomTraceSettings settings, bool recalc)
  {
    // A cached list is returned as the same instance unless recalc is set, in which case it is
    // dropped and rebuilt.
    if (this._monoBathy.ContainsKey(file))
    {
      if (recalc)
      {
        this._monoBathy.Remove(file);
      }
      else
      {
        return this._monoBathy[file];
      }
    }

    List<System.Windows.Point> returned;

    // The detector's argument comes from the depth setting: a Depth() of 2.0 gives (int)((2.0 +
    // 0.25) * 5) = 11.
    StrongestReturnDetector detector = new StrongestReturnDetector((int)((settings.Depth() + 0.25) * 5));
    returned = new List<System.Windows.Point>();
    SonarFileImageLoader loader = this._getSonarLoaderFor(file.channel, file.file_name);
    byte[] data = loader.load_segment_bytes(file);
    native_sonar_log_reader reader = this.build_reader_for(file);

    using (BinaryReader bin = new BinaryReader(new MemoryStream(data)))
    {
      while (bin.BaseStream.Position < bin.BaseStream.Length)
      {
        ping_data ping = reader.get_ping(bin);
        if (ping == null) continue;
        else if (ping.channel != file.channel) continue;
        returned.Add(new System.Windows.Point(ping.time_ms, detector.ReadDepth(ping)));
      }
    }

    returned = this.smoothResults(returned, .5);

    // A SmoothingWidth() of zero or less skips the moving average.
    if (settings.SmoothingWidth() > 0)
    {
      returned = this.filter(returned, settings.SmoothingWidth());
    }

    this._monoBathy[file] = returned;
    return returned;
  }

  #region mono bathy processing

  /// <summary>
  /// Limits jumps between neighbouring depths. A point within max of the last kept point is kept;
  /// otherwise whichever of it and the last kept point lies nearer the overall mean wins, and if
  /// that is the old one it is repeated, X included. With mean 10, last kept 10.2 and next 12, the
  /// gap 1.8 exceeds 0.5 and 12 is 2 from the mean against 0.2, so 10.2 repeats. An empty list
  /// returns empty.
  /// </summary>
  private List<System.Windows.Point> smoothResults(List<System.Windows.Point> returned, double max)
  {
    double avg = 0;
    for (int index = 0; index < returned.Count; index++)
    {
      avg += returned[index].Y;
    }
    double overall = avg / returned.Count;

    List<System.Windows.Point> good;
    good = new List<System.Windows.Point>();
    for (int index = 0; index < returned.Count; index++)
    {
      // good gains exactly one entry per input index, so good[index - 1] is always the previous
      // output point.
      if (index == 0 || Math.Abs(returned[index].Y - good[index - 1].Y) < max)
      {
        good.Add(returned[index]);
      }
      else
      {
        if (Math.Abs(returned[index].Y - overall) < Math.Abs(good[index - 1].Y - overall))
        {
          good.Add(returned[index]);
        }
        else
        {
          good.Add(good[index - 1]);
        }
      }
    }
    return good;
  }

  /// <summary>
  /// Moving average over Y with X kept. The window runs from x - pixel_count up to but not
  /// including x + pixel_count, clipped to the list: with pixel_count 2, point 5 averages indices 3
  /// to 6 and point 0 averages 0 and 1.
  /// </summary>
  private List<System.Windows.Point> filter(List<System.Windows.Point> data, int pixel_count)
  {
    double sum;
    int num_summed;
    List<System.Windows.Point> filtered = new List<System.Windows.Point>();
    for (int x = 0; x < data.Count; x++)
    {
      sum = 0;
      num_summed = 0;
      for (int i = Math.Max(0, x - pixel_count); i < Math.Min(data.Count, x + pixel_count); ++i)
      {
        sum += data[i].Y;
        num_summed++;
      }
      filtered.Add(new System.Windows.Point(data[x].X, (sum / num_summed)));

    }
    return filtered;
  }
  #endregion
}
