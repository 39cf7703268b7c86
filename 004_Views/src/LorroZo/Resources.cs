/*
 * The program's own resource strings that are not hidden: looked up in the LorroZo.Resources resource
 * set, which ships empty, so an entry reads as null until a build supplies it.
 */
using System.Resources;

namespace LorroZo
{
    internal static class Resources
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("LorroZo.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Where the full version is bought.
        /// </summary>
        internal static string STR_UpgradeURL => resourceManager.GetString("STR_UpgradeURL");
    }
}
