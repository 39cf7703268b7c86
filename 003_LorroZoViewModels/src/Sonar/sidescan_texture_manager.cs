/*
 * Builds raw byte patches for sidescan index entries, then maps a segment's time span onto texture
 * coordinates within those patches. The constructor stores the patch size and entries, then reads
 * all patches at once. Entries are sorted, routed by channel to a cached reader, and their byte
 * arrays are appended in order while each side records its entry and array slot.
 * texture_coordinates_for_index_entry depends on that per-side record. The array itself is handed
 * out through consume_sidescan_texture_array.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using LorroZo.Core;
using LorroZo.FileHandling.Utils;
using LorroZo.FileHandling.Sonar;
using LorroZo.Models;
using LorroZo.Models.Sonar;

namespace LorroZo.ViewModels.Sonar {
    /// <summary>
    /// Manages creation and storage of sidescan texture patches, including texture coordinate getters for sidescan segments.
    /// The beginning and end times of each sidescan index entry are used to determine the location of the ping segments in time. Each index
    /// entry is assigned a slot in the texture array, and a sidescan tile is created for port and starboard.
    /// </summary>
    public class sidescan_texture_manager {
        private int texture_patch_height;
        private int patch_width;
        private List<SonarFileIndexEntry> index_entries;
        private int mip_levels;
        /// <summary>
        /// Byte patches in texture order; an entry's slot here is the int stored beside it in
        /// port_starboard_index_map. Null after it has been consumed.
        /// </summary>
        private List<byte[]> sidescan_texture_array;
        /// <summary>
        /// Reader cache keyed by image channel only, created lazily by get_sonar_reader_lazy.
        /// </summary>
        private Dictionary<eSonarType, sonar_image_reader> sonar_image_reader_map;
        /// <summary>
        /// For each side, index entries paired with their slot in the texture array; filled while
        /// the array is built.
        /// </summary>
        private Dictionary<ePortStarboard, List<Tuple<SonarFileIndexEntry, int>>> port_starboard_index_map;
        private int texture_patch_count;

        /// <summary>
        /// Fields are assigned before create_sidescan_texture_array runs because it reads the patch
        /// size and index_entries, so all file reading happens during construction.
        /// </summary>
        public sidescan_texture_manager(int patch_width, int patch_height, int mip_levels, List<SonarFileIndexEntry> index_entries,
            file_progress_callback progress_callback = null) {
            texture_patch_height = patch_height;
            this.patch_width = patch_width;
            this.index_entries = index_entries;
            set_mip_levels(mip_levels);
            create_sidescan_texture_array(progress_callback);
        }

        internal int GetMipLevels() {
            return mip_levels;
        }

        void set_mip_levels(int level) {
            mip_levels = level;
        }

        /// <summary>
        /// Hands the list to the caller and drops this instance's reference, so a second call
        /// yields null.
        /// </summary>
        public void consume_sidescan_texture_array(out List<byte[]> texture_array) {
            texture_array = sidescan_texture_array;
            sidescan_texture_array = null;
        }

        Dictionary<eSonarType, sonar_image_reader> get_sonar_reader_lazy() {
            if (sonar_image_reader_map == null)
                sonar_image_reader_map = new Dictionary<eSonarType, sonar_image_reader>();

            return sonar_image_reader_map;
        }

        /// <summary>
        /// The cache key is image_channel alone, so a later call with the same image channel
        /// returns the reader built on the first call, whatever log channel and file name it
        /// passes.
        /// </summary>
        sonar_image_reader get_reader( eSonarType image_channel, eSonarType log_channel, string index_entry_file_name ) {
            //Get the sonar image reader ( handles loading raw image files )

            if ( !get_sonar_reader_lazy().TryGetValue( image_channel, out sonar_image_reader image_reader ) ) {
                //first instance, get one from the factory and cache it 
                image_reader = sonar_image_reader_factory.create_sonar_reader( new SonarFileImageLoader( log_channel, index_entry_file_name ),
                    image_channel, false );
                get_sonar_reader_lazy()[ image_channel ] = image_reader;
            }

            return image_reader;
        }

        Dictionary<ePortStarboard, List<Tuple<SonarFileIndexEntry, int>>> get_port_starboard_index_map() {
            if ( port_starboard_index_map == null )
                port_starboard_index_map = new Dictionary<ePortStarboard, List<Tuple<SonarFileIndexEntry, int>>>();

            return port_starboard_index_map;
        }

        void add_port_starboard_and_index( ePortStarboard port_starboard, SonarFileIndexEntry entry, int texture_order_index ) {

            if ( !get_port_starboard_index_map().ContainsKey( port_starboard ) ) {
                get_port_starboard_index_map()[ port_starboard ] = new List<Tuple<SonarFileIndexEntry, int>>();
            }

            get_port_starboard_index_map()[ port_starboard ].Add( new Tuple<SonarFileIndexEntry, int>( entry, texture_order_index ) );

        }

        /// <summary>
        /// Scales the time's position within the entry's span by how much of the patch the entry's
        /// pings fill. Example: offset 1000, end 3000, time 2000 gives 0.5; with 256 pings in a
        /// 512-row patch that becomes 0.5 * 0.5 = 0.25. Because the division is in float, an entry
        /// whose end equals its offset yields infinity or NaN rather than an exception.
        /// </summary>
        private float time_to_height_percent( SonarFileIndexEntry entry, int time, int patch_height ) {
            return ( float )( time - entry.time_offset_ms ) / ( entry.end_time - entry.time_offset_ms ) *
                   ( ( float )entry.num_pings / patch_height );
        }

        public void texture_coordinates_for_index_entry( sidescan_segment segment, int patch_height, out float texture_top,
             out float texture_bottom, out int array_index ) {

            // Throws if nothing was recorded for the segment's side, such as when only the other
            // side's channel was loaded.
            if ( get_port_starboard_index_map().TryGetValue( segment.port_starboard, out List<Tuple<SonarFileIndexEntry, int>> list ) ) {
                // Linear search by is_equal; the first matching pair wins.
                Tuple<SonarFileIndexEntry,int> entry = list.Find(x => x.Item1.is_equal(segment.index_entry) );

                if ( entry != null ) {
                    texture_top = time_to_height_percent( entry.Item1, segment.start_time, patch_height );
                    texture_bottom = time_to_height_percent( entry.Item1, segment.end_time, patch_height );
                    array_index = entry.Item2;
                    return;
                } else {
                    throw new Exception( "index entry not found" );
                }
                
            } else {
                throw new Exception( $"stbd_index_map does not contain port_star: { segment.port_starboard }" );
            }

        }

        public int num_texture_patches => texture_patch_count;

        void set_texture_patch_count( int num ) => texture_patch_count = num;

        /// <summary>
        /// Creates the texture array from the index segment time bounds in time.
        /// </summary>
        public void create_sidescan_texture_array( file_progress_callback progress_callback ) {

            sidescan_texture_array = new List<byte[]>();
            SonarFileIndexEntry index_entry;
            int texture_array_index = 0;



            Stopwatch sw = new Stopwatch();
            sw.Start();

            int i;
            file_progress progress = new file_progress { task_name = "Reading sonar files..." };

            // Sorting a copy fixes slot order by the entries' own ordering and leaves the caller's
            // list untouched; Sort requires the entries to be comparable.
            List<SonarFileIndexEntry> sorted_entries = new List<SonarFileIndexEntry>( index_entries );
            sorted_entries.Sort();

            for ( i = 0; i < sorted_entries.Count; i++ ) {
                index_entry = sorted_entries[ i ];
                // Channels not listed here add no patch and take no slot, but still advance
                // progress.
                switch ( index_entry.channel ) {
                    case eSonarType.RawSideStructure:
                    case eSonarType.HumminbirdSideScan: {
                        // A combined channel yields two patches from one entry, read through the
                        // port and starboard readers, with port taking the lower of two
                        // consecutive slots.
                        sidescan_texture_array.Add( get_reader( eSonarType.LowrancePortSideScan, index_entry.channel, index_entry.file_name )
                        .read_bytes_for_segment( index_entry, patch_width, texture_patch_height ) );
                        add_port_starboard_and_index( ePortStarboard.Port, index_entry, texture_array_index++ );

                        sidescan_texture_array.Add( get_reader( eSonarType.LowranceStbdSideScan, index_entry.channel, index_entry.file_name )
                            .read_bytes_for_segment( index_entry, patch_width, texture_patch_height ) );
                        add_port_starboard_and_index( ePortStarboard.Starboard, index_entry, texture_array_index++ );

                        break;
                    }
                    case eSonarType.LowrancePortSideScan: {
                        sidescan_texture_array.Add( get_reader( index_entry.channel, index_entry.channel, index_entry.file_name )
                            .read_bytes_for_segment( index_entry, patch_width, texture_patch_height ) );
                        add_port_starboard_and_index( ePortStarboard.Port, index_entry, texture_array_index++ );

                        break;
                    }
                    case eSonarType.LowranceStbdSideScan: {
                        sidescan_texture_array.Add( get_reader( index_entry.channel, index_entry.channel, index_entry.file_name )
                            .read_bytes_for_segment( index_entry, patch_width, texture_patch_height ) );
                        add_port_starboard_and_index( ePortStarboard.Starboard, index_entry, texture_array_index++ );

                        break;
                    }
                }

                if ( progress_callback != null ) {
                    // With 4 entries, the second one reports 50 percent.
                    progress.task_percent = ( double )( 100 * ( i + 1 ) ) / index_entries.Count;
                    progress_callback( progress );
                }
                // Updated on every pass, so after the loop it equals the slots used; with no
                // entries it stays 0.
                set_texture_patch_count(texture_array_index);
            }
        }

    }
}
