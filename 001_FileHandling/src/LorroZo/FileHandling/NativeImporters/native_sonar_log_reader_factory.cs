/*
 * Picks a reader class from a file's lower-cased extension and tells which files in a recording
 * folder hold logs. .sl2, .sl3 and .slg each go to their own reader, .dat files to the hb reader
 * and .rsd to the rsd reader. Any other extension gives null, so callers must check the extension
 * first, as import_sonar_log_file does.
 */
using System;
using System.IO;
using LorroZo.Models.Sonar;

namespace LorroZo.FileHandling.NativeImporters
{
    public static class native_sonar_log_reader_factory
    {
        public static native_sonar_log_reader create_log_reader_for_file(string full_filename, sonar_log_import_options options)
        {
            string ext = Path.GetExtension(full_filename).ToLower();
            if (ext == ".sl2")
            {
                return new native_sl2_log_reader(full_filename, options);
            }
            else if (ext == ".sl3")
            {
                return new native_sl3_log_reader(full_filename, options);
            }
            else if (ext == ".slg")
            {
                // The slg reader takes no options and starts at the top of the file.
                return new native_slg_log_reader(full_filename);
            }
            else if (ext == ".dat")
            {
                return new native_hb_log_reader(full_filename, options);
            }
            else if (ext == ".rsd")
            {
                return new native_rsd_log_reader(full_filename, false);
            }
            return null;
        }

        /// <summary>
        /// Whether a file of a recording folder is a sonar log that a reader opens.
        /// </summary>
        public static bool is_recorded_log_file(string full_filename)
        {
            return Path.GetExtension(full_filename).ToLower() == ".dat";
        }
    }
}
