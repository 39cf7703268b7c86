/*
 * Serialises a list of waypoints into a GPX document and writes it to the given path, replacing
 * any existing file. Each waypoint becomes one wpt element with invariant-culture, round-trippable
 * coordinates. Time, name and depth are added only when they hold a value, while sym is written
 * for every waypoint, so the output stays readable by WaypointImporter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using LorroZo.Models;
using LorroZo.Models.Waypoints;

namespace LorroZo.FileHandling.Waypoints
{
    public static class WaypointExporter
    {
        private static readonly XNamespace gpx_ns = "http://www.topografix.com/GPX/1/1";
        private static readonly XNamespace gpxx_ns = "http://www.garmin.com/xmlschemas/GpxExtensions/v3";

        /// <summary>
        /// Writes the waypoints as GPX 1.1 with LorroZo's own symbol names; depth goes into the
        /// Garmin waypoint extension, in metres, where WaypointImporter reads it back.
        /// </summary>
        public static void export_waypoints(List<Waypoint> waypoints, string filename)
        {
            // Lowercasing makes the check case-insensitive, so "route.GPX" passes; any other
            // extension throws before anything is built or written.
            string ext = Path.GetExtension(filename).ToLower();
            if (ext != ".gpx")
            {
                throw new Exception("unsupported waypoint file extension '" + ext + "'.");
            }

            // Declaring the gpxx prefix on the root lets every depth extension below reuse it
            // instead of repeating the namespace on each element.
            XElement gpx = new XElement(gpx_ns + "gpx",
                new XAttribute("version", "1.1"),
                new XAttribute("creator", "LorroZo"),
                new XAttribute(XNamespace.Xmlns + "gpxx", gpxx_ns));

            foreach (Waypoint waypoint in waypoints)
            {
                // child order as the GPX 1.1 schema wants it: time, name, sym, extensions
                XElement wpt = new XElement(gpx_ns + "wpt",
                    new XAttribute("lat", waypoint.Latitude.ToString("R", CultureInfo.InvariantCulture)),
                    new XAttribute("lon", waypoint.Longitude.ToString("R", CultureInfo.InvariantCulture)));
                // The default DateTimeOffset stands for no time and is left out; any other value
                // is converted to UTC and written in round-trip form ending in "Z".
                if (waypoint.Time != default(DateTimeOffset))
                    wpt.Add(new XElement(gpx_ns + "time", waypoint.Time.UtcDateTime.ToString("o", CultureInfo.InvariantCulture)));
                if (waypoint.Name != null)
                    wpt.Add(new XElement(gpx_ns + "name", waypoint.Name));
                wpt.Add(new XElement(gpx_ns + "sym", waypoint.WaypointSymbol.LorroZoToOriginTypeString(eGPSOriginType.LorroZo, false)));
                // A zero depth counts as no depth and omits the whole extensions element; e.g.
                // Depth_cm 250 is written as "2.5", which the importer multiplies back to 250.
                if (waypoint.Depth_cm != 0)
                {
                    wpt.Add(new XElement(gpx_ns + "extensions",
                        new XElement(gpxx_ns + "WaypointExtension",
                            new XElement(gpxx_ns + "Depth", (waypoint.Depth_cm / 100).ToString("R", CultureInfo.InvariantCulture)))));
                }
                gpx.Add(wpt);
            }

            new XDocument(new XDeclaration("1.0", "utf-8", null), gpx).Save(filename);
        }
    }
}
