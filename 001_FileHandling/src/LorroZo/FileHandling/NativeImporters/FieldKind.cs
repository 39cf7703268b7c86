namespace LorroZo.FileHandling.NativeImporters
{
    /// <summary>
    /// What an rsd header field holds.
    /// </summary>
    internal enum FieldKind
    {
        Int8,
        Int16,
        Int32,
        Float,
        Array
    }
}
