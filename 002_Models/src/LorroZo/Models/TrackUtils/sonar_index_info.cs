/*
 * Scans the sonar index entries once, at construction, for the overall time span and depth-range
 * limits. The spans are derived from the stored minimum and maximum values each time they are
 * read.
 */
using System;
using System.Collections.Generic;
using LorroZo.Models.Sonar;

namespace LorroZo.Models.TrackUtils
{
   /// <summary>
   /// Class encapsulating the details of the SonarIndexEntry vector
   /// </summary>
   public class sonar_index_info
   {
      public sonar_index_info( IEnumerable<SonarFileIndexEntry> index_entries ) { Init( index_entries ); }

      public int min_time { get; private set; }

      public int max_time { get; private set; }

      public int time_range => max_time - min_time;

      public double min_range { get; private set; }

      public double max_range { get; private set; }

      public double limits_range => max_range - min_range;

      /// <summary>
      /// Time runs from the earliest time_offset_ms to the latest end_time. The range runs from the
      /// smallest upper_limit to the largest lower_limit. With no entries the sentinel values are
      /// kept, so time_range and limits_range carry no meaning.
      /// </summary>
      void Init( IEnumerable<SonarFileIndexEntry> index_entries )
      {
         min_time = int.MaxValue;
         max_time = int.MinValue;

         min_range = double.MaxValue;
         max_range = double.MinValue;

         foreach ( SonarFileIndexEntry e in index_entries )
         {
            min_time = Math.Min( min_time, e.time_offset_ms );
            max_time = Math.Max( max_time, e.end_time );

            min_range = Math.Min( min_range, e.upper_limit );
            max_range = Math.Max( max_range, e.lower_limit );
         }
      }
   }
}
