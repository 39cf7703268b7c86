/*
 * Keeps a list of waypoints, created on first access, and a bounding Extent over them. Add, delete
 * and update each recompute the extent over the whole list. Added waypoints get their
 * back-reference set to this collection. Waypoints returns the list itself, so edits made through
 * it leave Extent stale until UpdateMinMaxValues is called.
 */
using System;
using System.Collections.Generic;

namespace LorroZo.Models.Waypoints
{
   /// <summary>
   /// A collection of waypoints.
   /// </summary>
   public class WaypointCollection
   {
      public WaypointCollection() { }

      public string OriginalFilename { get; set; }

      public TimeZoneInfo TimeZone { get; set; }

      public int ColourID { get; set; }

      /// <summary>
      /// A null sequence is ignored. The extent is recomputed once, after the whole batch.
      /// </summary>
      public void AddWaypoints( IEnumerable<Waypoint> waypoints )
      {
         if ( waypoints != null )
         {
            foreach ( Waypoint w in waypoints )
            {
               w.WaypointCollection = this;
               Waypoints.Add( w );
            }
            UpdateMinMaxValues();
         }
      }

      public void AddWaypoint( Waypoint waypoint )
      {
         Waypoints.Add( waypoint );
         waypoint.WaypointCollection = this;
         UpdateMinMaxValues();
      }

      /// <summary>
      /// Remove drops only the first matching entry, by reference, and leaves the waypoint's
      /// WaypointCollection reference unchanged.
      /// </summary>
      public void DeleteWaypoint( Waypoint waypoint )
      {
         Waypoints.Remove( waypoint );
         UpdateMinMaxValues();
      }

      /// <summary>
      /// The argument is ignored; this only recomputes the extent after the caller has moved a
      /// waypoint.
      /// </summary>
      public void UpdateWaypoint( Waypoint waypoint ) { UpdateMinMaxValues(); }

      public void UpdateMinMaxValues()
      {
         if ( Waypoints.Count == 0 )
         {
            Extent = null;
            return;
         }

         // x values are longitudes and y values are latitudes.
         double minx = double.MaxValue;
         double miny = double.MaxValue;
         double maxx = double.MinValue;
         double maxy = double.MinValue;

         foreach ( Waypoint w in Waypoints )
         {
            minx = Math.Min( minx, w.Longitude );
            miny = Math.Min( miny, w.Latitude );
            maxx = Math.Max( maxx, w.Longitude );
            maxy = Math.Max( maxy, w.Latitude );
         }

         Extent = new GeographicExtent( minx, miny, maxx, maxy );
      }

      public GeographicExtent Extent { get; private set; }

      #region Member_variables

      List<Waypoint> m_waypoints;

      public List<Waypoint> Waypoints
      {
         get { return m_waypoints ?? ( m_waypoints = new List<Waypoint>() ); }
      }

      #endregion
   }
}
