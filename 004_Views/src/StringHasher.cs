/// <summary>
/// Utility methods for hashing strings.
/// </summary>
internal sealed class StringHasher
{
    /// <summary>
    /// Computes the 32-bit FNV-1a hash of the input.
    /// </summary>
    internal static uint ComputeFnv1aHash(string input)
    {
        // A null input returns 0 rather than the starting basis, so null and the empty string hash
        // to different values.
        uint hash = 0;

        if (input != null)
        {
            hash = 2166136261;

            for (int i = 0; i < input.Length; i++)
            {
                // Each UTF-16 char, not each byte, is mixed in, and the product relies on
                // unchecked uint arithmetic wrapping modulo 2^32.
                hash = (input[i] ^ hash) * 16777619;
            }
        }

        return hash;
    }
}
