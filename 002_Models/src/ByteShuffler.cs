/// <summary>
/// Transforms data in place by XORing each byte with seed[1], with the previous input byte plus 3,
/// and with a mask byte from a linear congruential state that advances on every even index. The two
/// bytes of state bits 16–31 serve as masks, low byte first. Seed needs at least three bytes, and
/// the same array is returned.
/// </summary>
internal static class ByteShuffler
{
    public static byte[] ShuffleBytes(byte[] seed, byte[] data)
    {
        var seedByte = seed[1];
        
        var length = data.Length;

        var previous = (byte) ((length + 11) ^ (seedByte + 7));

        var bits = (ushort) 0;

        var state = (uint) ((seed[0] | (seed[2] << 8)) + (previous << 3));

        for (var i = 0; i < length; i++)
        {
            if ((i & 1) == 0)
            {
                state = (state * ((uint) 214013)) + ((uint) 2531011);
                    bits = (ushort) (state >> 0x10);
            }

            var mask = (byte) bits;

            bits = (ushort) (bits >> 8);

            var original = data[i];

            data[i] = (byte) ((((original ^ seedByte) ^ (previous + 3)) ^ mask));
            previous = original;
        }
        return data;
    }
}
