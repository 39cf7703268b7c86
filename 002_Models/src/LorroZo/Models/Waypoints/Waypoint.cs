using System;
using LorroZo.Core.Geo;
using LorroZo.Core.Utils;

namespace LorroZo.Models.Waypoints
{
   /// <summary>
   /// Class encapsulating a waypoint - derived from ICloneable
   /// </summary>
   public class Waypoint : ICloneable
   {
      /// <summary>
      /// Construct a waypoint, optionally associated with a collection
      /// </summary>
      public Waypoint( WaypointCollection waypoint_collection = null )
      {
         WaypointCollection = waypoint_collection;
         WaypointSymbol = new WaypointSymbol();
      }

      /// <summary>
      /// Assess whether 2 time attributes are close - i.e. within a second
      /// </summary>
      bool close_enough_times( DateTimeOffset lhs_time, DateTimeOffset rhs_time ) { return ( lhs_time - rhs_time ).TotalSeconds < 1; }

      /// <summary>
      /// Compare 2 waypoints to determine whether they are duplicates.
      /// The comparison is based on latitude and longitude both being within 0.000001 degrees.
      /// </summary>
      public bool is_duplicate( Waypoint rhs )
      {
         return MathUtils.within_epsilon(Latitude, rhs.Latitude, 0.000001)
                && MathUtils.within_epsilon(Longitude, rhs.Longitude, 0.000001);
      }

      /// <summary>
      /// The collection that this waypoint is associated with.
      /// </summary>
      public WaypointCollection WaypointCollection { get; set; }

      /// <summary>
      /// LorroZo's own marking symbol
      /// </summary>
      public WaypointSymbol.eWaypointSymbolId Symbol
      {
         get { return WaypointSymbol.LorrozoSymbol; }
         set { WaypointSymbol.LorrozoSymbol = value; }
      }

      /// <summary>
      /// Waypoint symbol
      /// </summary>
      public WaypointSymbol WaypointSymbol { get; set; }

      /// <summary>
      /// Latitude of the waypoint
      /// </summary>
      public double Latitude { get; set; }

      /// <summary>
      /// Longitude of the waypoint
      /// </summary>
      public double Longitude { get; set; }

      /// <summary>
      /// Name of the waypoint
      /// </summary>
      public string Name { get; set; }

      /// <summary>
      /// Time of capture
      /// </summary>
      public DateTimeOffset Time { get; set; }

      /// <summary>
      /// Depth in cm
      /// </summary>
      public double Depth_cm { get; set; }

      #region ICloneable

      public object Clone()
      {
         Waypoint w = new Waypoint();
         w.WaypointCollection = WaypointCollection;
         w.Latitude = Latitude;
         w.Longitude = Longitude;
         w.Name = Name;
         w.WaypointSymbol = new WaypointSymbol { OriginalType = WaypointSymbol.OriginalType, OriginalName = WaypointSymbol.OriginalName,
                                                 OriginalNumber = WaypointSymbol.OriginalNumber, LorrozoSymbol = WaypointSymbol.LorrozoSymbol };
         w.Time = Time;
         w.Depth_cm = Depth_cm;
         return w;
      }

      #endregion
   }
}
