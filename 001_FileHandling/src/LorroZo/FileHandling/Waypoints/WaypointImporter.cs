/*
 * Loads a GPX file and turns each wpt child of the root into a Waypoint, in document order.
 * Elements are matched by local name only, so no namespace table is needed for GPX or Garmin
 * elements. The creator attribute is resolved once into an origin that every symbol lookup in the
 * file shares. A missing or unreadable coordinate aborts the whole import with an exception rather
 * than skipping that waypoint.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LorroZo.Models;
using LorroZo.Models.Waypoints;

namespace LorroZo.FileHandling.Waypoints
{
    public static class WaypointImporter
    {
        /// <summary>
        /// Reads the waypoints of a GPX file (1.1 or 1.0). The symbol names are read with the table
        /// of the device that the gpx element's creator names, and the device's own name is kept.
        /// </summary>
        public static List<Waypoint> import_waypoints(string filename)
        {
            string ext = Path.GetExtension(filename).ToLower();
            if (ext != ".gpx")
            {
                throw new Exception("unsupported waypoint file extension '" + ext + "'.");
            }

            XElement gpx = XDocument.Load(filename).Root;
            // Matching only the local name accepts any namespace; a well-formed XML file with a
            // different root element is rejected here.
            if (gpx.Name.LocalName != "gpx")
            {
                throw new Exception("'" + Path.GetFileName(filename) + "' is not a GPX file.");
            }

            // A missing creator attribute casts to null and is replaced by an empty string before
            // the origin is guessed.
            eGPSOriginType origin = WaypointSymbol.guess_origin((string)gpx.Attribute("creator") ?? string.Empty);

            List<Waypoint> waypoints = new List<Waypoint>();
            foreach (XElement wpt in gpx.Elements().Where(e => e.Name.LocalName == "wpt"))
            {
                Waypoint waypoint = new Waypoint();
                // A missing or non-numeric lat or lon throws through parse_double and ends the
                // import.
                waypoint.Latitude = parse_double((string)wpt.Attribute("lat"), "lat");
                waypoint.Longitude = parse_double((string)wpt.Attribute("lon"), "lon");

                XElement name = child(wpt, "name");
                if (name != null)
                    waypoint.Name = name.Value;

                XElement time = child(wpt, "time");
                // AssumeUniversal treats a time without an offset as UTC, so "12:00:00" and
                // "12:00:00Z" give the same instant; an unparsable time throws.
                if (time != null)
                    waypoint.Time = DateTimeOffset.Parse(time.Value.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);

                // GPX has no depth of its own: the Garmin extensions carry it, in metres
                XElement depth = wpt.Descendants().FirstOrDefault(e => string.Equals(e.Name.LocalName, "depth", StringComparison.OrdinalIgnoreCase));
                // The first element named depth in any letter case anywhere under wpt is used,
                // e.g. gpxx:Depth inside extensions; "2.5" becomes 250 cm.
                if (depth != null)
                    waypoint.Depth_cm = parse_double(depth.Value, "depth") * 100;

                XElement sym = child(wpt, "sym");
                // Without a sym element the waypoint's symbol keeps whatever the new Waypoint
                // already held.
                if (sym != null)
                {
                    string symbol_name = sym.Value.Trim();
                    waypoint.WaypointSymbol.OriginalType = origin;
                    waypoint.WaypointSymbol.OriginalName = symbol_name;
                    waypoint.WaypointSymbol.LorrozoSymbol = WaypointSymbol.StringToLorroZoSymbol(origin, symbol_name);
                }

                waypoints.Add(waypoint);
            }
            return waypoints;
        }

        /// <summary>
        /// Returns the first direct child with the given local name, whatever its namespace, or
        /// null; deeper descendants are not searched.
        /// </summary>
        private static XElement child(XElement parent, string local_name)
        {
            return parent.Elements().FirstOrDefault(e => e.Name.LocalName == local_name);
        }

        private static double parse_double(string text, string what)
        {
            double value;
            // NumberStyles.Float with the invariant culture accepts signs and exponents such as
            // "1.5e2" but only a dot as decimal separator, so "51,5" fails and throws.
            if (text == null || !double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new Exception("waypoint with a missing or unreadable " + what + " value.");
            }
            return value;
        }
    }
}
