namespace LorroZo.FileHandling.NativeImporters
{
    /// <summary>
    /// What an rsd header field holds. VarInt is a variable-length unsigned integer and Int16 an array of one such
    /// integer (the item count, the item's size, then the integer); other values are little-endian bytes.
    /// </summary>
    internal enum FieldKind
    {
        Int8,
        Int16,
        Int32,
        Float,
        Array,
        VarInt
    }
}
