using System;
using System.Collections.Generic;
using LorroZo.Core;
using LorroZo.Models.Sonar;
using LorroZo.Models.TrackUtils;

namespace LorroZo.ViewModels.Sonar
{
    public class sidescan_segment_manager
    {
        public sidescan_segment_manager()
        {
            sidescan_segments = new List<sidescan_segment>();
        }

        public List<sidescan_segment> sidescan_segments { get; private set; }

        public float max_range { get; private set; }

        public void clear_sidescan_segments()
        {
            sidescan_segments.Clear();
        }

        /// <summary>
        /// Splits the sonar file index entries into sidescan segments, starting a new segment whenever the heading changes
        /// or a segment becomes too long, then sorts the segments by time and works out the max range.
        /// </summary>
        /// <param name="patch_entries"></param>
        /// <param name="track_metrics"></param>
        /// <param name="slant_range_correct"></param>
        /// <param name="latency"></param>
        public void add_sidescan_segments(List<SonarFileIndexEntry> patch_entries, track_metrics track_metrics, bool slant_range_correct, int latency)
        {
            // Now go through the slices!
            // Includes heading correction
            var time_offset = 0;
            var lastAngle = 0d;
            var segment_start_time = 0;

            var time_offset_limit = 2000;


            foreach (var sonar_file in patch_entries)
            {
                time_offset = sonar_file.time_offset_ms;
                lastAngle = track_metrics.bearing_at_time(time_offset + latency);
                segment_start_time = sonar_file.time_offset_ms;

                //segments are checked in 100ms increments
                for (var i = sonar_file.time_offset_ms; i < sonar_file.end_time; i += 100)
                {
                    var angle = track_metrics.bearing_at_time(i + latency);
                    var angle_diff = Math.Abs(angle - lastAngle);
                    if (angle_diff > 180)
                        angle_diff = Math.Abs(angle_diff - 360);

                    var time_diff = i - segment_start_time;

                    //now check to see if the heading is roughly the same or the segment is too big to be contiguous. If not, add the segment to the
                    //list and start a new one
                    if (angle_diff > 2 || time_diff > time_offset_limit)
                    {

                        //however we seem to get weird zig-zag bad angles so we clamp it at a reasonable range
                        //allowable limit for bad angles! Basically, we want to not skip a few slices every so often
                        if (angle_diff < 25)
                        {
                            this.sidescan_segments.AddRange(this.create_sidescan_segment(segment_start_time, i, sonar_file, track_metrics, slant_range_correct, latency));
                        }
                        else //well, we didn't put in the slice so we need to skip it!
                        {
                            segment_start_time = i;
                            lastAngle = angle;
                            time_offset = i;
                        }

                        segment_start_time = i;
                        lastAngle = angle;
                        time_offset = i;
                    }
                }

                if (segment_start_time != sonar_file.end_time)
                {
                    //do the remainder
                    this.sidescan_segments.AddRange(this.create_sidescan_segment(segment_start_time, sonar_file.end_time, sonar_file, track_metrics, slant_range_correct, latency));
                }
            }

            //to draw properly, we need to sort based on time
            sidescan_segments.Sort((x, y) => x.start_time - y.start_time);

            //find out the max range for this file
            max_range = float.MinValue;
            //also figure out hte max lower limit for this file
            foreach (var segment in sidescan_segments)
            {
                max_range = Math.Max(max_range, (float)segment.lower_limit_metres);
            }
        }

        private List<sidescan_segment> create_sidescan_segment(int start_time, int end_time, SonarFileIndexEntry entry, track_metrics track_metrics, bool slant_range_correct, int latency)
        {
            switch (entry.channel)
            {
                case eSonarType.LowrancePortSideScan:
                    return new List<sidescan_segment>() { new port_sidescan_segment(start_time, end_time, entry.lower_limit, track_metrics, slant_range_correct, latency) { index_entry = entry } };

                case eSonarType.LowranceStbdSideScan:
                    return new List<sidescan_segment>() { new stbd_sidescan_segment(start_time, end_time, entry.lower_limit, track_metrics, slant_range_correct, latency) { index_entry = entry } };

                case eSonarType.RawSideStructure:
                case eSonarType.HumminbirdSideScan:
                    return new List<sidescan_segment>() { new port_sidescan_segment(start_time, end_time, entry.lower_limit, track_metrics, slant_range_correct, latency) { index_entry = entry },
                            new stbd_sidescan_segment(start_time, end_time, entry.lower_limit, track_metrics, slant_range_correct, latency) { index_entry = entry } };
                default:
                    throw new Exception("Unspecified sonar type!");
            }
        }
    }
}
