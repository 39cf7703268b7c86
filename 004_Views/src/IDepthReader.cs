/*
 * Reads a single depth value, as a double, from one native ping data record.
 */
using LorroZo.FileHandling;

internal interface IDepthReader
{
    double ReadDepth(LorroZo.FileHandling.NativeImporters.ping_data ping);
}
