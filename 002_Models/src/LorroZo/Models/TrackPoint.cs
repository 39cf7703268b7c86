using System;
using LorroZo.Core.Geo;
using LorroZo.Core.Utils;

namespace LorroZo.Models
{
   /// <summary>
   /// class encapsulating a track point
   /// </summary>
   public class TrackPoint : ICloneable, IComparable
   {
      public TrackPoint( double latitude, double longitude, double depth_cm, int time_ms )
      {
         Latitude = latitude;
         Longitude = longitude;
         Depth_cm = depth_cm;
         TimeOffsetMS = time_ms;
      }

      public TrackPoint( TrackPoint rhs )
      {
         Latitude = rhs.Latitude;
         Longitude = rhs.Longitude;
         Depth_cm = rhs.Depth_cm;
         TimeOffsetMS = rhs.TimeOffsetMS;
      }

      public override string ToString()
      {
         return $"{GPSCoordinateConverter.double_to_gps_string( GPSCoordinateConverter.eLatitudeLongitude.Latitude, Latitude )}, {GPSCoordinateConverter.double_to_gps_string( GPSCoordinateConverter.eLatitudeLongitude.Longitude, Longitude )}";
      }

      public double Latitude { get; set; }

      public double Longitude { get; set; }

      /// <summary>
      /// Depth in cm from the water surface. Positive is depth, negative is height above surface. i.e. reference datum is mean water level
      /// </summary>
      public double Depth_cm { get; set; }

      public int TimeOffsetMS { get; set; }

      public static TrackPoint MinValue
      {
         get { return new TrackPoint( double.MinValue, double.MinValue, double.MinValue, int.MinValue ); }
      }

      public static TrackPoint MaxValue
      {
         get { return new TrackPoint( double.MaxValue, double.MaxValue, double.MaxValue, int.MaxValue ); }
      }

      /// <summary>
      /// Implement Cloneable
      /// </summary>
      /// <returns></returns>
      public TrackPoint Clone() { return new TrackPoint( Latitude, Longitude, Depth_cm, TimeOffsetMS ); }

      object ICloneable.Clone() { return Clone(); }

      /// <summary>
      /// Check to see if it is the same
      /// </summary>
      public bool Equals( TrackPoint rhs )
      {
         if ( rhs == null )
         {
            return false;
         }

         return MathUtils.within_epsilon( Latitude, rhs.Latitude, 1e-07 )
                && MathUtils.within_epsilon( Longitude, rhs.Longitude, 1e-07 )
                && Depth_cm == rhs.Depth_cm
                && TimeOffsetMS == rhs.TimeOffsetMS;
      }

      public int CompareTo( object obj ) { return TimeOffsetMS.CompareTo( ( obj as TrackPoint ).TimeOffsetMS ); }
   }
}
