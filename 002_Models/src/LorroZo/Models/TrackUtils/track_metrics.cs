using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo;
using LorroZo.Core.Utils;
using LorroZo.Models.Sonar;
using Point = System.Windows.Point;
using Vector = System.Windows.Vector;

namespace LorroZo.Models.TrackUtils
{
   public class track_metrics
   {
      sonar_log_import_options m_options;
      bool m_track_metrics_generation = true;
      /// <summary>
      /// headings in degrees, taken from the imported heading records
      /// </summary>
      List<TimedSample<double>> m_headings;
      /// <summary>
      /// bezier coefficients of each segment of the smoothed track
      /// </summary>
      List<TimedSample<Vector[]>> m_estimated_trajectories;
      List<TimedSample<double>> m_track_point_depths;
      /// <summary>
      /// speed in metres/second
      /// </summary>
      List<TimedSample<double>> m_speeds_ms;
      /// <summary>
      /// Track positions (longitude, latitude) by time
      /// </summary>
      List<TimedSample<Point>> m_smoothed_track;

      /// <summary>
      /// Constructor takes the recorded track points, headings and positions,
      /// and pre-computes heading, speed and depth profiles.
      /// </summary>
      /// <param name="track_points"></param>
      /// <param name="positions">GPS Coordinate records loaded from file - may be null.</param>
      public track_metrics( List<TrackPoint> track_points, List<Tuple<int, float>> headings, List<Tuple<int, GPSCoordinate>> positions, sonar_log_import_options options )
      {
         m_options = options;

         //
         // Get heading information - if this is available already, we typically don't need to do the track point based calculations, we can use the heading positions
         //
         maintain_headings( headings );

         //
         // Use the higher accuracy position headings record for track motion estimation if it is available.
         //
         if ( positions != null && positions.Count > 10 )
         {
            maintain_positions( positions );
         }
         else
         {
            maintain_positions( track_points );
         }

         //
         // Smooth the track point depth profile
         //
         smooth_track_point_depths( track_points );
      }

      /// <summary>
      /// Create a position-only log. Straight segments between the positions give the course, and
      /// speeds are sampled about every 10 seconds.
      /// </summary>
      /// <param name="positions"></param>
      void maintain_positions( List<Tuple<int, GPSCoordinate>> positions )
      {
         Tuple<int, GPSCoordinate> last = null;
         for ( int i = 0; i < positions.Count; i++ )
         {
            Tuple<int, GPSCoordinate> t = positions[i];
            Point p = new Point( t.Item2.Longitude, t.Item2.Latitude );
            smoothed_track().Add( new TimedSample<Point>( t.Item1, p ) );
            if ( i < positions.Count - 1 )
            {
               Vector step = new Point( positions[i + 1].Item2.Longitude, positions[i + 1].Item2.Latitude ) - p;
               estimated_trajectories().Add( new TimedSample<Vector[]>( t.Item1, BezierPath.GetCubicCoefficients( p, p + step / 3, p + step * 2 / 3, p + step ) ) );
            }
            if ( last == null || t.Item1 - last.Item1 > 10000 )
            {
               if ( last != null )
               {
                  double metres_distance = GPSCoordinate.distance_point_to_point_metres( last.Item2.Latitude, last.Item2.Longitude, t.Item2.Latitude, t.Item2.Longitude );
                  speeds_ms().Add( new TimedSample<double>( ( last.Item1 + t.Item1 ) / 2, metres_distance / ( ( t.Item1 - last.Item1 ) / 1000.0 ) ) );
               }
               last = t;
            }
         }
         m_track_metrics_generation = false;
      }

      /// <summary>
      /// Generates ships heading and speed information from GPS track points.
      /// 
      /// The smoothed track is stored as bezier segments, used for estimated trajectories, and speeds are sampled about every 10 seconds.
      /// </summary>
      /// <param name="track_points"></param>
      void maintain_positions( List<TrackPoint> track_points )
      {
         //
         // Smooth the track. 0.3 metres tolerance.
         //
         List<TrackPoint> initially_smoothed_track = TrackSmoother.SmoothTrack( track_points, 0.3 );

         //
         // Do a second smooth
         //
         List<TrackPoint> very_smoothed_track = TrackSimplifier.Simplify( initially_smoothed_track, 1.5 );

         List<Point> xys = new List<Point>();
         for ( int i = 0; i < very_smoothed_track.Count; i++ )
         {
            xys.Add( new Point( very_smoothed_track[i].Longitude, very_smoothed_track[i].Latitude ) );
         }

         //
         // fit a bezier path through the smoothed track, and store the control points of the smoothed track
         //
         BezierPath bezier_path = new BezierPath();
         List<Point> smoothed_track_right_control_points, smoothed_track_left_control_points;

         bezier_path.SplitOffsetCurves( xys, 0.3, out smoothed_track_right_control_points, out smoothed_track_left_control_points );
         int last_time_ms = -50000;
         double last_lat = 0;
         double last_long = 0;
         for ( int i = 0; i < very_smoothed_track.Count; i++ )
         {
            //
            // Keep the smoothed track for later queries - this can be redundant if the track record has headings avaialble with it.
            //
            smoothed_track().Add( new TimedSample<Point>( very_smoothed_track[i].TimeOffsetMS, xys[i] ) );

            //
            // estimate heading from the derivatives
            //
            if ( i < very_smoothed_track.Count - 1 )
            {
               estimated_trajectories().Add( new TimedSample<Vector[]>( very_smoothed_track[i].TimeOffsetMS,
                                                                    BezierPath.GetCubicCoefficients( xys[i], smoothed_track_right_control_points[i], smoothed_track_left_control_points[i], xys[i + 1] ) ) );
            }
            if ( very_smoothed_track[i].TimeOffsetMS - last_time_ms > 10000 ) // if 10 seconds goes past, generate a speed
            {
               TrackPoint tp = very_smoothed_track[i];
               if ( i > 0 )
               {
                  double metres_distance = GPSCoordinate.distance_point_to_point_metres( last_lat, last_long, tp.Latitude, tp.Longitude );
                  speeds_ms().Add( new TimedSample<double>( ( last_time_ms + tp.TimeOffsetMS ) / 2, metres_distance / ( ( tp.TimeOffsetMS - last_time_ms ) / 1000.0 ) ) );
               }
               last_time_ms = tp.TimeOffsetMS;
               last_lat = tp.Latitude;
               last_long = tp.Longitude;
            }
         }
      }

      internal List<TimedSample<double>> get_headings()
      {
         return m_headings;
      }

      /// <summary>
      /// Generate the fixed arrays etc. ready for querying about heading, speed etc.
      /// </summary>
      /// <param name="headings"></param>
      void maintain_headings( List<Tuple<int, float>> headings )
      {
         m_headings = new List<TimedSample<double>>();
         foreach ( Tuple<int, float> t in headings )
         {
            m_headings.Add( new TimedSample<double>( t.Item1, MathUtils.to_degrees( t.Item2 ) ) );
         }
      }

      /// <summary>
      /// Generate the depth track point profile for later query using instantaneous time query.
      /// </summary>
      /// <param name="track_points"></param>
      void smooth_track_point_depths( List<TrackPoint> track_points )
      {
         List<TimedSample<double>> depths = new List<TimedSample<double>>();
         foreach ( TrackPoint t in track_points )
         {
            depths.Add( new TimedSample<double>( t.TimeOffsetMS, t.Depth_cm ) );
         }

         m_track_point_depths = SampleSmoother.SmoothSamples( depths, 3 );
      }

      List<TimedSample<Vector[]>> estimated_trajectories() { return m_estimated_trajectories ?? ( m_estimated_trajectories = new List<TimedSample<Vector[]>>() ); }

      int binary_search<T>( List<TimedSample<T>> vector, int time_ms, out TimedSample<T> lhs, out TimedSample<T> rhs, out int found_index )
      {
         // early out if empty
         if ( vector.Count == 0 )
         {
            lhs = new TimedSample<T>( time_ms );
            rhs = new TimedSample<T>( time_ms );
            found_index = -1;
            return 0;
         }

         // if lower than the lowest, early out
         if ( time_ms < vector[0].time_ms() )
         {
            lhs = vector[0];
            rhs = new TimedSample<T>( time_ms );
            found_index = 0;
            return 1;
         }

         // if greater than the greatest, early out
         if ( time_ms > vector[vector.Count - 1].time_ms() )
         {
            found_index = vector.Count - 1;
            lhs = vector[found_index];
            rhs = new TimedSample<T>( time_ms );
            return 1;
         }

         int index = vector.BinarySearch( new TimedSample<T>( time_ms ) );
         if ( index < 0 )
         {
            // point not found - return the next lowest and next highest values for some manner of interpolation to be performed.
            // Normally you'd expect this to be the case.
            index = ~index;
            found_index = index - 1;
            lhs = vector[found_index];
            rhs = vector[index];
            return 2;
         }
         found_index = index;
         lhs = vector[index];
         rhs = new TimedSample<T>( time_ms );
         return 1;
      }

      List<TimedSample<double>> track_point_depths() { return m_track_point_depths ?? ( m_track_point_depths = new List<TimedSample<double>>() ); }

      List<TimedSample<double>> speeds_ms() { return m_speeds_ms ?? ( m_speeds_ms = new List<TimedSample<double>>() ); }

      internal List<TimedSample<Point>> smoothed_track() { return m_smoothed_track ?? ( m_smoothed_track = new List<TimedSample<Point>>() ); }

      double interpolate( double lhs, double rhs, int lhs_time_ms, int rhs_time_ms, int time_ms )
      {
         return ( rhs_time_ms - lhs_time_ms ) == 0
                    ? ( lhs + rhs ) / 2
                    : lhs + ( time_ms - lhs_time_ms ) / (double)( rhs_time_ms - lhs_time_ms ) * ( rhs - lhs );
      }

      Point interpolate( Point lhs, Point rhs, int lhs_time_ms, int rhs_time_ms, int time_ms )
      {
         return ( rhs_time_ms - lhs_time_ms ) == 0
                    ? new Point { X = ( lhs.X + rhs.X ) / 2, Y = ( lhs.Y + rhs.Y ) / 2 }
                    : new Point { X = lhs.X + ( rhs.X - lhs.X ) * ( time_ms - lhs_time_ms ) / (double)( rhs_time_ms - lhs_time_ms ), 
                                  Y = lhs.Y + ( rhs.Y - lhs.Y ) * ( time_ms - lhs_time_ms ) / (double)( rhs_time_ms - lhs_time_ms ) };
      }

      double interpolate( List<TimedSample<double>> vector, int time_ms )
      {
         TimedSample<double> lhs, rhs;
         int found_index, rs = binary_search( vector, time_ms, out lhs, out rhs, out found_index );

         switch ( rs )
         {
            case 1: return lhs.value;

            case 2:
               {
                  return interpolate( lhs.value, rhs.value, lhs.time_ms(), rhs.time_ms(), time_ms );
               }

            default: return 0;
         }
      }

      public double depth_at_time( int time_ms )
      {
         if ( track_point_depths() != null )
         {
            return interpolate( track_point_depths(), time_ms );
         }
         return 0;
      }

      /// <summary>
      /// Return position interpolated for the specified time, given the track points that have been imported.
      /// </summary>
      /// <param name="time_ms"></param>
      /// <returns></returns>
      public GPSCoordinate position_at_time( int time_ms, bool apply_transducer_offset = true )
      {
         GPSCoordinate pos = null;
         if ( m_track_metrics_generation )
         {
            pos = position_at_time_smoothed( time_ms );
         }
         else
         {
            TimedSample<Point> lhs, rhs;
            int found_index;
            int i = binary_search( smoothed_track(), time_ms, out lhs, out rhs, out found_index );
            if ( i == 1 )
            {
               pos = new GPSCoordinate( lhs.value.Y, lhs.value.X );
            }
            else if ( i == 2 )
            {
               double alpha = ( time_ms - lhs.time_ms() ) / (double)( rhs.time_ms() - lhs.time_ms() );
               double long_pos = lhs.value.X + ( rhs.value.X - lhs.value.X ) * alpha;
               double lat_pos = lhs.value.Y + ( rhs.value.Y - lhs.value.Y ) * alpha;
               pos = new GPSCoordinate( lat_pos, long_pos );
            }
            else
            {
               throw new Exception( "position_at_time returned not found position." );
            }
         }
         // Apply sonar transducer offsets here
         if ( apply_transducer_offset && pos != null && m_options != null )
         {
            double position_lat = pos.Latitude;
            double position_lon = pos.Longitude;
            // get heading at the track point specified
            double heading = MathUtils.to_radians( bearing_at_time( time_ms ) );
            if ( m_options.TransducerForeAftCM != 0 )
            {
               GPSCoordinate.position_at_distance_and_bearing( pos,
                                                               -0.01 * m_options.TransducerForeAftCM,
                                                               heading,
                                                               out position_lat,
                                                               out position_lon );
            }
            if ( m_options.TransducerPortStarboardCM != 0 )
            {
               GPSCoordinate.position_at_distance_and_bearing( new GPSCoordinate( position_lat, position_lon ),
                                                               0.01 * m_options.TransducerPortStarboardCM,
                                                               heading + Math.PI / 2,  // 90 degrees to the right of forward is positive
                                                               out position_lat,
                                                               out position_lon );
            }
            pos = new GPSCoordinate( position_lat, position_lon );
         }
         return pos;
      }

      /// <summary>
      /// Return position interpolated for the specified time, given the track points that have been imported.
      /// Uses a spine smoothed interpolation on a per-axis basis instead of iterating between adjacent points. 
      /// </summary>
      /// <param name="time_ms"></param>
      /// <returns></returns>
      public GPSCoordinate position_at_time_smoothed( int time_ms )
      {
         TimedSample<Point> lhs, rhs;
         int found_index;
         int i = binary_search( smoothed_track(), time_ms, out lhs, out rhs, out found_index );
         if ( i == 1 )
         {
            return new GPSCoordinate( lhs.value.Y, lhs.value.X );
         }
         if ( i == 2 )
         {
            // evaluate at the appropriate x spline value
            double alpha = ( time_ms - lhs.time_ms() ) / (double)( rhs.time_ms() - lhs.time_ms() );
            Point result = BezierPath.EvaluateCoefficients( alpha, estimated_trajectories()[found_index].value );

            // just return it as a GPS position
            return new GPSCoordinate( result.Y, result.X );
         }
         return new GPSCoordinate( 0.0, 0.0 );
      }

      public double bearing_at_time_derived( int time_ms )
      {
         if ( estimated_trajectories().Count > 0 )
         {
            TimedSample<Point> lhs, rhs;
            int found_index;
            int i = binary_search( smoothed_track(), time_ms, out lhs, out rhs, out found_index );
            if ( i == 1 )
            {
               Vector trajectory = BezierPath.EvaluateTangentCoefficients( found_index == 0 ? 0 : 1,
                                                                m_estimated_trajectories[found_index == 0 ? 0 : found_index - 1].value );

               Point origin = BezierPath.EvaluateCoefficients( found_index == 0 ? 0 : 1,
                                                   m_estimated_trajectories[found_index == 0 ? 0 : found_index - 1].value );

               Point end_point = origin + trajectory;

               return GPSCoordinate.bearing_point_to_point_degrees( origin .Y, origin.X, end_point.Y, end_point.X );
            }

            if ( i == 2 )
            {
               // evaluate at the appropriate x spline value
               double alpha = ( time_ms - lhs.time_ms() ) / (double)( rhs.time_ms() - lhs.time_ms() );
               Vector trajectory = BezierPath.EvaluateTangentCoefficients( alpha, m_estimated_trajectories[found_index].value );
               Point origin = BezierPath.EvaluateCoefficients( alpha, m_estimated_trajectories[found_index].value );
               Point end_point = origin + trajectory;
               return GPSCoordinate.bearing_point_to_point_degrees( origin.Y, origin.X, end_point.Y, end_point.X );
            }
         }
         return 0;
      }

      /// <summary>
      /// Interpolate the heading
      /// </summary>
      /// <returns></returns>
      public double heading_at_time( int time_ms )
      {
         if ( m_headings != null && m_headings.Count > 10 )
         {
            return interpolate_angle_ccw( m_headings, time_ms );
         }
         return double.NaN;
      }

      public double course_over_ground_at_time( int time_ms )
      {
         return bearing_at_time_derived( time_ms );
      }

      public double bearing_at_time( int time_ms )
      {
         if( m_headings != null && m_headings.Count > 10 )
         {
            return interpolate_angle_ccw( m_headings, time_ms );
         }
         return bearing_at_time_derived( time_ms );
      }

      double interpolate_angle_ccw( List<TimedSample<double>> vector, int time_ms )
      {
         TimedSample<double> lhs, rhs;
         int found_index;
         int rs = binary_search( vector, time_ms, out lhs, out rhs, out found_index );
         switch ( rs )
         {
            case 1:
               return lhs.value;

            case 2:
               {
                  //
                  // Needed to interpolate from 350 degrees to 10 degrees via 0, and from 10 to 350 via 0, not all around the back via 90, 180, 270.
                  // I.e. it unwraps the angle computation by adjusting angles to be < 180 at most apart.
                  //
                  double left_angle = lhs.value;
                  double right_angle = rhs.value;

                  if ( Math.Abs( left_angle - right_angle ) > 180.0 )
                  {
                     if ( left_angle > right_angle )
                     {
                        left_angle -= 360.0;
                     }
                     else
                     {
                        right_angle -= 360.0;
                     }
                  }

                  return interpolate( left_angle, right_angle, lhs.time_ms(), rhs.time_ms(), time_ms );
               }

            default: return 0;
         }
      }

      public double speed_mps_at_time( int time_ms )
      {
         return interpolate( speeds_ms(), time_ms );
      }

      /// <summary>
      /// A value stamped with a time offset in milliseconds, ordered by time.
      /// </summary>
      internal sealed class TimedSample<T> : IComparable
      {
         T m_value;
         int m_time_ms;

         internal TimedSample( int time_ms, T value )
         {
            m_time_ms = time_ms;
            m_value = value;
         }

         internal TimedSample( int time_ms )
         {
            m_time_ms = time_ms;
         }

         internal T value => m_value;

         internal int time_ms() { return m_time_ms; }

         public int CompareTo( object obj ) { return time_ms().CompareTo( ( obj as TimedSample<T> ).time_ms() ); }
      }
   }
}
