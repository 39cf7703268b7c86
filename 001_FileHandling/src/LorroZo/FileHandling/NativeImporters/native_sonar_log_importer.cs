/*
 * Builds a Track from one sonar log or from a recording folder of logs. Every ping from every file
 * is routed by its channel to a ChannelImporter, which feeds it to per-channel file, track,
 * heading and auto-gain state. After all files are read, the auto-gain data is finalised and
 * sparse channels, or channels that mostly lack depth, are dropped. Heading changes from all
 * channels are then merged into one time-ordered list, and each remaining channel becomes a
 * TrackChannel keyed by its display channel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorroZo.Core;
using LorroZo.FileHandling.Utils;
using LorroZo.Models;
using LorroZo.Models.Sonar;

namespace LorroZo.FileHandling.NativeImporters
{
    public static partial class native_sonar_log_importer
    {
        public static Track import_sonar_log_file(string filename, sonar_log_import_options options, file_progress_callback progress_callback = null)
        {
            string ext = Path.GetExtension(filename).ToLower();

            if (ext == ".hb")
            {
                // For a .hb file the logs sit in a folder beside it named after the file: for
                // C:\logs\R00012.hb, every .dat file in C:\logs\R00012 is imported.
                return import_sonar_log_file(Directory.GetFiles(Path.GetDirectoryName(filename) + @"\" + Path.GetFileNameWithoutExtension(filename)).Where(s => native_sonar_log_reader_factory.is_recorded_log_file(s)), options, progress_callback);
            }
            else if (ext == ".sl2" || ext == ".sl3" || ext == ".slg" || ext == ".rsd")
            {
                return import_sonar_log_file(new List<string> { filename }, options, progress_callback);
            }
            else
            {
                // Any other extension is refused before any file is opened.
                throw new Exception("unsupported file extension '" + ext + "'.");
            }
        }

        private static Track import_sonar_log_file(IEnumerable<string> filenames, sonar_log_import_options options, file_progress_callback callback)
        {
            // One importer per sonar channel, shared across all files, so a channel spread over
            // several files ends up in one set of state.
            Dictionary<eSonarType, ChannelImporter> converters = new Dictionary<eSonarType, ChannelImporter>();

            file_progress progress = new file_progress();

            foreach (var filename in filenames)
            {
                progress.task_name = "Importing " + Path.GetFileName(filename);

                // Each file gets its own reader, so the Progress passed below is the percentage
                // through the current file, not through all files.
                var reader = native_sonar_log_reader_factory.create_log_reader_for_file(filename, options);
                foreach (var ping in reader)
                {
                    eSonarType channel = ping.channel;
                    if (!converters.ContainsKey(channel))
                    {
                        converters[channel] = new ChannelImporter(channel, filename, options);
                    }

                    converters[channel].import_ping_data(ping);

                    if (callback != null)
                    {
                        progress.task_percent = reader.Progress;
                        callback(progress); //make the progress bar update
                    }
                }
            }
            foreach (var converter in converters.Values)
            {
                // Must run after every ping has been read, since it builds the auto-gain sample
                // bins from all collected returns.
                converter.complete();
            }

            //remove low populated channels
            {
                var ping_counts = new Dictionary<eSonarType, int>();
                int max_pings = int.MinValue;
                var zero_depth_ratios = new Dictionary<eSonarType, float>();
                foreach (var kvp in converters)
                {
                    int num_pings = 0;
                    foreach (var entry in kvp.Value.file_state.get_index_entries())
                    {
                        num_pings += entry.num_pings;
                    }
                    ping_counts[kvp.Key] = num_pings;
                    max_pings = Math.Max(max_pings, num_pings);

                    int num_positions_without_depth = 0;
                    foreach (var pos in kvp.Value.track_state.GetPositions())
                    {
                        if (pos.Depth_cm == 0)
                            num_positions_without_depth++;
                    }
                    // With no positions this divides zero by zero and gives NaN, which fails the >
                    // .9 test below, so such a channel is not removed by that rule.
                    zero_depth_ratios[kvp.Key] = (float)num_positions_without_depth / (float)kvp.Value.track_state.GetPositions().Count;
                }

                foreach (var kvp in ping_counts)
                {
                    // A channel with under a quarter of the busiest channel's pings is dropped:
                    // with 8,000 at most, a channel of 1,500 gives 0.1875 and goes. Removing from
                    // converters is allowed here because the loop runs over ping_counts.
                    if ((double)kvp.Value / (double)max_pings < 0.25)
                    {
                        converters.Remove(kvp.Key);
                    }
                }
                //remove channels whose positions mostly have no depth
                foreach (var kvp in zero_depth_ratios)
                {
                    // More than 90% of positions at zero depth drops the channel, even if it
                    // passed the ping-count test.
                    if (kvp.Value > .9)
                    {
                        converters.Remove(kvp.Key);
                    }
                }
            }

            // Reached when the two tests above dropped every channel or no ping was read at all.
            if (converters.Count == 0)
                throw new Exception("No sonar data could be extracted from this file." +
                                    "This is likely due to a bad GPS signal recording.  If this " +
                                    "is a sl3 file you can try using the 'Import ALL files in a " +
                                    "directory' instead.");

            //collect heading changes
            var heading_changes = new SortedList<int, float>();
            foreach (var kvp in converters)
            {
                if (kvp.Value.heading_state != null)
                {
                    foreach (var change in kvp.Value.heading_state.GetHeadings())
                    {
                        // Keys are ping times; when two channels report a change at the same time,
                        // the one enumerated later overwrites the earlier value.
                        heading_changes[change.Item1] = change.Item2;
                    }
                }
            }

            //create sorted list from heading changes, save to track
            List<System.Tuple<int, float>> headings_for_track = new List<Tuple<int, float>>();
            foreach (var kvp in heading_changes)
            {
                // SortedList enumerates in key order, so this list is in ascending time.
                headings_for_track.Add(new System.Tuple<int, float>(kvp.Key, kvp.Value));
            }

            var allChannels = new Dictionary<eSonarChannel, TrackChannel>();

            foreach (var kvp in converters)
            {
                ChannelImporter converter = kvp.Value;

                sidescan_auto_gain auto_gain = null;
                if (converter.auto_gain_importer != null)
                    auto_gain = converter.auto_gain_importer.create_sidescan_auto_gain();
                // Channels that map to the same display channel overwrite each other, leaving the
                // one written last.
                allChannels[kvp.Key.display_channel_for_channel()] = new TrackChannel(converter.track_state.GetPositions(), converter.file_state.get_index_entries(), headings_for_track, converter.heading_state.GetPositions(), auto_gain, options);
            }

            return new Track("imported data", DateTimeOffset.Now, TimeZoneInfo.Local, allChannels);
        }

        internal sealed partial class ChannelImporter
        {
            private ChannelFileState _file_state;
            private ChannelTrackState _track_state;
            private ChannelHeadingState _heading_state;
            private sidescan_auto_gain_importer _auto_gain_importer;
            private string _filename;

            /// <summary>
            /// The auto-gain importer is null for channels without side-scan auto gain, which is
            /// why every use of it goes through ?.
            /// </summary>
            internal ChannelImporter(eSonarType channel, string filename, sonar_log_import_options options)
            {
                file_state = new ChannelFileState(channel, filename);
                track_state = new ChannelTrackState();
                heading_state = new ChannelHeadingState(options);
                auto_gain_importer = sidescan_auto_gain_factory.create_auto_gain_importer(channel);
                this.filename = filename;
            }

            internal ChannelFileState file_state { get { return _file_state; } set { _file_state = value; } }

            internal ChannelTrackState track_state { get { return _track_state; } set { _track_state = value; } }

            internal ChannelHeadingState heading_state { get { return _heading_state; } set { _heading_state = value; } }

            internal sidescan_auto_gain_importer auto_gain_importer { get { return _auto_gain_importer; } set { _auto_gain_importer = value; } }

            internal string filename { get { return _filename; } set { _filename = value; } }

            /// <summary>
            /// Sends one ping to each per-channel state in turn; the importer calls this for every
            /// ping of the channel, across all files.
            /// </summary>
            internal void import_ping_data(ping_data ping)
            {
                file_state.add_ping(ping);
                track_state.add_ping(ping);
                heading_state.add_ping(ping);
                auto_gain_importer?.process_ping(ping);
            }

            internal void complete()
            {
                auto_gain_importer?.completed();
            }
        }
    }
}
