/*
 * Holds one recorded channel track: its track points, sonar index entries, headings, auto gain and
 * import options, plus summaries derived from them. The constructor stores the options and points,
 * then computes the time span, depth range and geographic extent from the points. It then builds
 * track_metrics from the points, headings, positions and options, and summarises the sonar entries
 * in sonar_index_info. Callers that change Track_points must call UpdateTrackMinMaxValues again to
 * refresh the extent and depths; track_metrics is built only once, in the constructor.
 */
using LorroZo.Core.Geo;
using LorroZo.Models.Sonar;
using LorroZo.Models.TrackUtils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroZo.Models
{
   /// <summary>
   /// Class representing channel track and associated member variables.
   /// </summary>
   public class TrackChannel
   {
      /// <summary>
      /// Constructor. All member variables are filled in, and the track metrics are computed from the track points,
      /// headings and positions.
      /// </summary>
      public TrackChannel( List<TrackPoint> track_points,
                           List<SonarFileIndexEntry> sonar_index_entries,
                           List<Tuple<int, float>> headings,
                           List<Tuple<int, GPSCoordinate>> positions,
                           sidescan_auto_gain auto_gain,
                           sonar_log_import_options options )
      {
         import_options = options;
         Track_points = track_points;
         // Runs only after Track_points is assigned, because it reads that list.
         UpdateTrackMinMaxValues();

         track_metrics = new track_metrics( track_points, headings, positions, options );
         SonarFileIndexEntries = sonar_index_entries;
         Headings = headings;

         this.auto_gain = auto_gain;

         sonar_index_info = new sonar_index_info( sonar_index_entries );
      }

      public sonar_log_import_options import_options { get; }

      public TrackUtils.sonar_index_info sonar_index_info { get; }

      public List<TrackPoint> Track_points { get; }

      /// <summary>
      /// The public setter lets callers move EndTime; UpdateTrackMinMaxValues overwrites it with
      /// the largest point offset.
      /// </summary>
      public int MaxTrackPointOffset { get; set; }
      
      public int StartTimeMS { get; private set; }

      public int EndTimeMS { get; private set; }
      
      public double MaxLatitude => Extent.MaxLatitude;

      public double MaxLongitude => Extent.MaxLongitude;

      public double MinLatitude => Extent.MinLatitude;

      public double MinLongitude => Extent.MinLongitude;

      public GeographicExtent Extent { get; private set; }

      public List<Tuple<int, float>> Headings { get; }

      public List<SonarFileIndexEntry> SonarFileIndexEntries { get; }

      public track_metrics track_metrics { get; }

      public double MinDepth { get; private set; }

      public double MaxDepth { get; private set; }

      public sidescan_auto_gain auto_gain { get; }
      
      public DateTimeOffset StartTime { get; private set; }

      /// <summary>
      /// Uses the largest offset, not EndTimeMS, so the two can differ when points are not sorted
      /// by time.
      /// </summary>
      public DateTimeOffset EndTime => StartTime.AddMilliseconds( MaxTrackPointOffset );

      public void UpdateTrackMinMaxValues()
      {
         if ( Track_points.Count == 0 )
         {
            MinDepth = 0;
            MaxDepth = 0;
            // The Min/Max latitude and longitude properties read through Extent, so callers must
            // check Extent for null on an empty track.
            Extent = null;

            StartTimeMS = 0;
            EndTimeMS = 0;

            return;
         }

         // Takes the first and last points as given, while MaxTrackPointOffset scans every point.
         // For offsets 0, 5000, 3000, EndTimeMS is 3000 and MaxTrackPointOffset is 5000.
         StartTimeMS = Track_points[0].TimeOffsetMS;

         EndTimeMS = Track_points[Track_points.Count - 1].TimeOffsetMS;

         // Seeds the minimums with the largest possible values and the maximums with the smallest,
         // so the first point replaces all four.
         double min_longitude = TrackPoint.MaxValue.Longitude;
         double min_latitude = TrackPoint.MaxValue.Latitude;
         double max_longitude = TrackPoint.MinValue.Longitude;
         double max_latitude = TrackPoint.MinValue.Latitude;

         // Starts at 0, so all-negative offsets leave it at 0.
         MaxTrackPointOffset = 0;

         MinDepth = double.MaxValue;

         MaxDepth = double.MinValue;
         foreach ( TrackPoint t in Track_points )
         {
            min_longitude = Math.Min( min_longitude, t.Longitude );
            min_latitude = Math.Min( min_latitude, t.Latitude );
            if ( t.TimeOffsetMS > MaxTrackPointOffset )
            {
               MaxTrackPointOffset = t.TimeOffsetMS;
            }
            max_longitude = Math.Max( max_longitude, t.Longitude );
            max_latitude = Math.Max( max_latitude, t.Latitude );
            MaxDepth = Math.Max( t.Depth_cm, MaxDepth );
            MinDepth = Math.Min( t.Depth_cm, MinDepth );
         }

         // Arguments are in the order longitude, latitude: minimum corner first, then maximum
         // corner.
         Extent = new GeographicExtent( min_longitude, min_latitude, max_longitude, max_latitude );
      }
   }
}
