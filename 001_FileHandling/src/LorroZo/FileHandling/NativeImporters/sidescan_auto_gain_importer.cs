/*
 * Gathers, for each whole-number distance cell up to 100 cells, a histogram of how often each of
 * the 256 sample values occurs; subclasses feed it through add_sample as pings arrive. completed
 * turns each histogram into a sample_bin and normalises every bin against cell 4's band averages.
 * create_sidescan_auto_gain must come after completed, since the bins are built only there.
 * width_bins records how many cells from zero were reached.
 */
using System;
using System.Linq;
using LorroZo.FileHandling.Utils;
using LorroZo.Models;
using LorroZo.Models.Sonar;

namespace LorroZo.FileHandling.NativeImporters
{
    public abstract class sidescan_auto_gain_importer : ImporterBase
    {
        protected const int max_width_metres = 100;
        public int max_width_in_cells;

        private sample_bin[] _bins;

        /// <summary>
        /// One row of 256 counts per distance cell, indexed by sample byte value.
        /// </summary>
        protected int[][] _returns_by_distance;

        int _numBands;

        int _widthBins;

        public sidescan_auto_gain_importer(int num_bands_)
        {
            _numBands = num_bands_;
            max_width_in_cells = max_width_metres;
            width_bins = 0;
            _returns_by_distance = new int[max_width_in_cells][];
            for (int i = 0; i < max_width_in_cells; i++)
            {
                _returns_by_distance[i] = new int[256];
            }
        }

        public sample_bin[] sample_bins { get { return _bins; } }

        //call when adding a row
        public abstract void process_ping(ping_data ping);

        public int num_bands { get { return _numBands; } }

        public int width_bins { get { return _widthBins; } protected set { _widthBins = value; } }

        public void completed()
        {
            create_sample_bins(_returns_by_distance);
        }

        protected void create_sample_bins(int[][] returns_by_distance)
        {
            _bins = new sample_bin[max_width_in_cells];
            for (int i = 0; i < returns_by_distance.Length; i++)
            {
                sample_bins[i] = new sample_bin(this.num_bands, returns_by_distance[i]);
            }
            foreach (var bin in sample_bins)
            {
                // Cell 4 is the reference for normalising all cells, itself included.
                bin.create_normalized_bands(sample_bins[4].band_average_values);
            }
        }

        protected int bin_index_for_depth(double depth)
        {
            // Distances are clamped and truncated to a cell: -3 gives 0, 12.7 gives 12, 250 gives
            // 99.
            return (int)(Math.Max(0, Math.Min(max_width_in_cells - 1, depth)));
        }

        protected void add_sample(int[][] returns_by_distance, byte sample, double adjusted_depth)
        {
            var depth_bin = bin_index_for_depth(adjusted_depth);
            // Grows to one past the highest cell used, so a sample in cell 12 makes it at least
            // 13.
            width_bins = Math.Max(depth_bin + 1, width_bins);
            returns_by_distance[depth_bin][sample]++;
        }

        public sidescan_auto_gain create_sidescan_auto_gain()
        {
            return new sidescan_auto_gain(num_bands, width_bins, 1, sample_bins);
        }
    }
}
