/*
 * Reads the source of a shader embedded in the program under its resource name.
 */
using System.IO;
using System.Reflection;

namespace Views
{
    internal static class ShaderSourceLoader
    {
        public static string Load(string resourceName)
        {
            using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)))
                return reader.ReadToEnd();
        }
    }
}
