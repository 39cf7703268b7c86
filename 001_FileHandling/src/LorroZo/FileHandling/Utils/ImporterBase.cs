namespace LorroZo.FileHandling.Utils
{
    /// <summary>
    /// Base of the importers that build data from a log's pings.
    /// </summary>
    public abstract class ImporterBase
    {
    }
}
