using System;
using System.IO;

namespace LorroZo.FileHandling.NativeImporters
{
    /// <summary>
    /// Reads the structures of a Garmin rsd log. A structure is a field count followed by its fields; each field
    /// is a key (id shifted left 3, ored with a length of 0 to 6, or 7 when a length follows) and that many
    /// bytes, read as its kind says. Counts, keys and lengths are variable-length unsigned integers, 7 bits a byte.
    /// </summary>
    internal static class RsdFieldReader
    {
        /// <summary>
        /// Reads the structure at the reader's position, calling back with each known field's value, and leaves
        /// the reader after it. Fields whose id has no HeaderField are skipped.
        /// </summary>
        public static void read_structure(BinaryReader reader, HeaderField[] fields)
        {
            long count = read_varuint(reader);
            for (long i = 0; i < count; i++)
            {
                long key = read_varuint(reader);
                int id = (int)(key >> 3);
                long length = key & 7;
                if (length == 7)
                    length = read_varuint(reader);
                long end = reader.BaseStream.Position + length;

                HeaderField field = id < fields.Length ? fields[id] : null;
                if (field != null && field.Kind == FieldKind.Array)
                {
                    long elements = read_varuint(reader);
                    field.invoke(elements);
                    for (long e = 0; e < elements; e++)
                        read_structure(reader, field.Fields);
                }
                else if (field != null && field.Fields != null)
                {
                    read_structure(reader, field.Fields);
                }
                else if (field != null && field.Kind == FieldKind.Int16)
                {
                    read_varuint(reader);
                    read_varuint(reader);
                    field.invoke(read_varuint(reader));
                }
                else if (field != null && field.Kind == FieldKind.VarInt)
                {
                    field.invoke(read_varuint(reader));
                }
                else if (field != null)
                {
                    long value = 0;
                    for (int b = 0; b < length && b < 8; b++)
                        value |= (long)reader.ReadByte() << (8 * b);
                    field.invoke(value);
                }
                reader.BaseStream.Seek(end, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Whether the CRC-32 of the bytes from start to end is the value that follows them. The reader's position
        /// is kept.
        /// </summary>
        public static bool crc_matches(BinaryReader reader, long start, long end, long value)
        {
            long position = reader.BaseStream.Position;
            reader.BaseStream.Seek(start, SeekOrigin.Begin);
            byte[] bytes = reader.ReadBytes((int)(end - start));
            reader.BaseStream.Seek(position, SeekOrigin.Begin);
            return bytes.Length == end - start && crc32(bytes) == (uint)value;
        }

        internal static uint crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }

        private static long read_varuint(BinaryReader reader)
        {
            long value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = reader.ReadByte();
                value |= (long)(b & 0x7F) << shift;
                if ((b & 0x80) == 0)
                    return value;
            }
        }
    }
}
