using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Lays out small sonar logs byte by byte in a temporary folder.
/// </summary>
internal static class SonarLogs
{
    internal static string TempPath(string name)
    {
        string folder = Path.Combine(Path.GetTempPath(), "lorrozo-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return Path.Combine(folder, name);
    }

    // Lowrance mercator of 60 N, 10 E; each step north adds 40 units
    internal const int LowranceX = 1109463, LowranceY = 8371575;

    internal static byte[] Samples(int count, int seed) => Enumerable.Range(0, count).Select(i => (byte)(seed + i + 1)).ToArray();

    internal sealed class Ping
    {
        public int Channel, Time, Step;
        public float DepthFt = 10, LowerFt = 20;
        public byte[] Samples;
    }

    /// <summary>
    /// One ping a second on each channel, moving north; every ping's samples differ.
    /// </summary>
    internal static List<Ping> Pings(int count, params int[] channels)
    {
        return Enumerable.Range(0, count).SelectMany(i => channels.Select(c => new Ping { Channel = c, Time = i * 1000, Step = i, Samples = Samples(8, 10 * i + c) })).ToList();
    }

    // offsets: header length, frame size, channel, packet size, lower limit, depth, longitude, latitude, time
    private static readonly int[] sl2 = { 144, 28, 32, 34, 44, 64, 108, 112, 140 };
    private static readonly int[] sl3 = { 168, 8, 12, 44, 24, 48, 92, 96, 124 };

    internal static string Sl2(IEnumerable<Ping> pings, string extension = ".sl2", int cut = 0)
    {
        int[] at = extension == ".sl3" ? sl3 : sl2;
        var bytes = new List<byte>(new byte[8]);
        foreach (var ping in pings)
        {
            var frame = new byte[at[0] + ping.Samples.Length];
            void put(int offset, byte[] value) => Buffer.BlockCopy(value, 0, frame, offset, value.Length);
            put(at[1], BitConverter.GetBytes((ushort)frame.Length));
            put(at[2], BitConverter.GetBytes((ushort)ping.Channel));
            put(at[3], BitConverter.GetBytes((ushort)ping.Samples.Length));
            put(at[4], BitConverter.GetBytes(ping.LowerFt));
            put(at[5], BitConverter.GetBytes(ping.DepthFt));
            put(at[6], BitConverter.GetBytes(LowranceX));
            put(at[7], BitConverter.GetBytes(LowranceY + 40 * ping.Step));
            put(at[8], BitConverter.GetBytes(ping.Time));
            put(at[0], ping.Samples);
            bytes.AddRange(frame);
        }
        return Write(bytes.Take(bytes.Count - cut), extension);
    }

    /// <summary>
    /// An slg log: rows of 40 bytes with depth, position, time and speed, then 8 samples.
    /// </summary>
    internal static string Slg(IEnumerable<Ping> pings)
    {
        const short row_length = 40;
        var bytes = new List<byte>();
        bytes.AddRange(BitConverter.GetBytes(1));
        bytes.AddRange(BitConverter.GetBytes(row_length));
        bytes.AddRange(new byte[4]);
        foreach (var ping in pings)
        {
            bytes.AddRange(BitConverter.GetBytes((ushort)(0x0200 | 0x0100 | 0x2000 | 0x4000)));
            bytes.AddRange(BitConverter.GetBytes(ping.LowerFt));
            bytes.AddRange(BitConverter.GetBytes(ping.DepthFt));
            bytes.AddRange(BitConverter.GetBytes(LowranceX));
            bytes.AddRange(BitConverter.GetBytes(LowranceY + 40 * ping.Step));
            bytes.AddRange(BitConverter.GetBytes(ping.Time));
            bytes.AddRange(BitConverter.GetBytes(3f));
            bytes.AddRange(BitConverter.GetBytes(0f));
            bytes.AddRange(BitConverter.GetBytes((ushort)ping.Samples.Length));
            bytes.AddRange(ping.Samples);
        }
        return Write(bytes, ".slg");
    }

    internal static string Write(IEnumerable<byte> bytes, string extension)
    {
        string path = TempPath("log" + extension);
        File.WriteAllBytes(path, bytes.ToArray());
        return path;
    }
}

internal static class OtherSonarLogs
{
    private static byte[] BigEndian(int value) => BitConverter.GetBytes(value).Reverse().ToArray();

    /// <summary>
    /// A Humminbird recording record (big-endian): time, easting/northing of 10 E and 60 N (moving north a step
    /// at a time), heading, speed, depth in tenths of a metre, then the samples.
    /// </summary>
    internal static byte[] HbRecord(SonarLogs.Ping ping)
    {
        var bytes = new List<byte> { 0xC0, 0xDE, 0xAB, 0x21, 0x80 };
        bytes.AddRange(BigEndian(1));
        bytes.Add(0x81); bytes.AddRange(BigEndian(ping.Time));
        bytes.Add(0x82); bytes.AddRange(BigEndian(0x0010FC97));
        bytes.Add(0x83); bytes.AddRange(BigEndian(0x007F9B6D + 20 * ping.Step));
        bytes.AddRange(new byte[] { 0x84, 0, 1, 0, 0, 0x85, 0, 1, 0, 0, 0x87 });
        bytes.AddRange(BigEndian((int)(ping.DepthFt * 10)));
        bytes.AddRange(new byte[] { 0x50, 0, 0x51, 0, 0x92, 0, 0, 0, 0, 0x53, 0, 0x54, 0, 0x95, 0, 0, 0, 0, 0x56, 0, 0x57, 0, 0xA0 });
        bytes.AddRange(BigEndian(ping.Samples.Length));
        bytes.Add(0x21);
        bytes.AddRange(ping.Samples);
        return bytes.ToArray();
    }

    /// <summary>
    /// A .hb file and, in the folder of the same name beside it, one recorded log for each named channel.
    /// DepthFt holds the depth in metres here.
    /// </summary>
    internal static string Hb(Dictionary<string, List<SonarLogs.Ping>> logs)
    {
        string hb = SonarLogs.TempPath("R00001.hb");
        string folder = Path.Combine(Path.GetDirectoryName(hb), "R00001");
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(hb, new byte[0]);
        foreach (var log in logs)
            File.WriteAllBytes(Path.Combine(folder, "R00001" + log.Key + ".dat"), log.Value.SelectMany(HbRecord).ToArray());
        return hb;
    }

    private static byte[] VarUInt(long value)
    {
        var bytes = new List<byte>();
        do
        {
            byte b = (byte)(value & 0x7F);
            value >>= 7;
            bytes.Add(value != 0 ? (byte)(b | 0x80) : b);
        } while (value != 0);
        return bytes.ToArray();
    }

    private static byte[] Field(int id, byte[] value)
    {
        var bytes = new List<byte>();
        bytes.AddRange(value.Length <= 6 ? VarUInt(id << 3 | value.Length) : VarUInt(id << 3 | 7).Concat(VarUInt(value.Length)));
        bytes.AddRange(value);
        return bytes.ToArray();
    }

    private static byte[] Field(int id, uint value) => Field(id, BitConverter.GetBytes(value));

    private static byte[] Struct(params byte[][] fields) => VarUInt(fields.Length).Concat(fields.SelectMany(f => f)).ToArray();

    private static uint Zigzag(int value) => (uint)((value << 1) ^ (value >> 31));

    /// <summary>
    /// A Garmin rsd log: a header naming the channels and where their records start, its CRC-32, then one
    /// record per ping. DepthFt holds the depth and LowerFt the range, in metres here.
    /// </summary>
    internal static string Rsd(List<SonarLogs.Ping> pings, uint magic = 0xD9264B7C, bool good_check = true)
    {
        byte[] Header(uint data_offset) => Struct(
            Field(0, magic),
            Field(2, 0u),
            Field(5, Struct(Field(3, BitConverter.GetBytes((ulong)data_offset)))),
            Field(6, VarUInt(2).Concat(Struct(Field(0, new byte[] { 1, 1, 1 }), Field(1, BitConverter.GetBytes((ulong)data_offset))))
                               .Concat(Struct(Field(0, new byte[] { 1, 1, 2 }), Field(1, BitConverter.GetBytes((ulong)data_offset)))).ToArray()));
        int header_length = Header(0).Length;
        var bytes = new List<byte>(Header((uint)header_length + 4));
        bytes.AddRange(BitConverter.GetBytes(LorroZo.FileHandling.NativeImporters.RsdFieldReader.crc32(bytes.ToArray()) + (good_check ? 0u : 1u)));
        foreach (var ping in pings)
        {
            byte[] data = Struct(
                Field(0, VarUInt(ping.Channel)),
                Field(1, VarUInt(Zigzag((int)(ping.DepthFt * 1000)))),
                Field(4, VarUInt(Zigzag((int)(ping.LowerFt * 1000)))),
                Field(7, (uint)ping.Samples.Length),
                Field(9, (uint)(int)((60 + ping.Step * 0.0001) / 360 * 4294967296.0)),
                Field(10, (uint)(int)(10 / 360.0 * 4294967296.0))).Concat(ping.Samples.SelectMany(s => BitConverter.GetBytes((ushort)s))).ToArray();
            byte[] header = Struct(Field(0, 0xB7E9DA86u), Field(4, BitConverter.GetBytes((ushort)data.Length)), Field(5, (uint)ping.Time));
            bytes.AddRange(header);
            bytes.AddRange(BitConverter.GetBytes(LorroZo.FileHandling.NativeImporters.RsdFieldReader.crc32(header)));
            bytes.AddRange(data);
            bytes.AddRange(new byte[12]);
        }
        return SonarLogs.Write(bytes, ".rsd");
    }
}
