/*
 * Reads the source of a shader embedded in the program under its resource name.
 */
using System.IO;
using System.Reflection;

namespace Views
{
    internal static class ShaderSourceLoader
    {
        /// <summary>
        /// Reads a shader source embedded in this assembly as text; an unknown resource name makes
        /// GetManifestResourceStream return null and the StreamReader constructor throw.
        /// </summary>
        public static string Load(string resourceName)
        {
            using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)))
                return reader.ReadToEnd();
        }
    }
}
