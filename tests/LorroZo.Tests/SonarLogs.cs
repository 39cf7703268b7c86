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
        public float DepthFt = 10, LowerFt = 20, Heading;
        public byte[] Samples;
    }

    /// <summary>
    /// One ping a second on each channel, moving north; every ping's samples differ.
    /// </summary>
    internal static List<Ping> Pings(int count, params int[] channels)
    {
        return Enumerable.Range(0, count).SelectMany(i => channels.Select(c => new Ping { Channel = c, Time = i * 1000, Step = i, Samples = Samples(8, 10 * i + c) })).ToList();
    }

    // offsets: header length, frame size, channel, packet size, lower limit, depth, longitude, latitude, heading, time
    private static readonly int[] sl2 = { 144, 28, 32, 34, 44, 64, 108, 112, 128, 140 };
    private static readonly int[] sl3 = { 168, 8, 12, 44, 24, 48, 92, 96, 112, 124 };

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
            put(at[8], BitConverter.GetBytes(ping.Heading));
            put(at[9], BitConverter.GetBytes(ping.Time));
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
