/*
 * Extension helpers for SharpDX rendering: a null guard reported as a disposed object, point and
 * direction transforms that share one row-by-vector product and differ only in w, degree
 * conversion, and creators for a single-level texture and a vertex buffer.
 */
using System;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Buffer = SharpDX.Direct3D11.Buffer;
using Device = SharpDX.Direct3D11.Device;

public static class GraphicsExtensions
{
    /// <summary>
    /// Throws an exception if value is null, otherwise returns value.
    /// </summary>
    public static T EnsureNotDisposed<T>(this T value) where T : class, IDisposable
    {
        // Null is reported as ObjectDisposedException naming the type.
        if (value == null)
            throw new ObjectDisposedException(typeof(T).Name);
        else
            return value;
    }

    public static Vector3 TransformDirection(this Matrix matrix, Vector3 vector)
    {
        // w = 0 drops the M14/M24/M34 column, so translation never moves a direction.
        Vector3 result = matrix.TransformVector4(vector.X, vector.Y, vector.Z, 0.0f);
        return new Vector3(result.X, result.Y, result.Z);
    }

    public static Vector3 TransformPoint(this Matrix matrix, Vector3 point)
    {
        // w = 1 adds that column: with M14 = 5 and an otherwise identity matrix, (1,0,0) becomes
        // (6,0,0).
        Vector3 result = matrix.TransformVector4(point.X, point.Y, point.Z, 1.0f);
        return new Vector3(result.X, result.Y, result.Z);
    }

    public static Vector3 TransformVector4(this Matrix matrix, float x, float y, float z, float w)
    {
        // Each component is one matrix row dotted with (x, y, z, w); the fourth row is never used,
        // so there is no perspective divide.
        return new Vector3
        (
            matrix.M11 * x + matrix.M12 * y + matrix.M13 * z + matrix.M14 * w,
            matrix.M21 * x + matrix.M22 * y + matrix.M23 * z + matrix.M24 * w,
            matrix.M31 * x + matrix.M32 * y + matrix.M33 * z + matrix.M34 * w
        );
    }

    /// <summary>
    /// Converts a value from degrees to radians.
    /// </summary>
    public static float ToRadians(this float degrees)
    {
        // For example, 180 degrees gives π.
        return degrees * (float)Math.PI / 180.0f;
    }

    public static Texture2D CreateTexture2D(
        this Device device,
        SampleDescription sampleDescription,
        int width,
        int height,
        BindFlags bindFlags,
        Format format,
        ResourceOptionFlags optionFlags)
    {
        // One mip level and one array slice, default usage, no CPU access.
        var description = new Texture2DDescription
        {
            BindFlags = bindFlags,
            Format = format,
            Width = width,
            Height = height,
            MipLevels = 1,
            SampleDescription = sampleDescription,
            Usage = ResourceUsage.Default,
            OptionFlags = optionFlags,
            CpuAccessFlags = CpuAccessFlags.None,
            ArraySize = 1
        };

        return new Texture2D(device, description);
    }

    public static Buffer CreateVertexBuffer<T>(this Device device, T[] vertices) where T : struct
    {
        // VertexPositionTexture marshals to 24 bytes (Vector4 plus Vector2), so four vertices need
        // 96.
        var stride = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
        var stream = new DataStream(vertices.Length * stride, true, true);
        try
        {
            stream.WriteRange(vertices);

            var description = new BufferDescription
            {
                BindFlags = BindFlags.VertexBuffer,
                SizeInBytes = (int)stream.Length,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None,
                StructureByteStride = 0,
                Usage = ResourceUsage.Default
            };

            return new Buffer(device, stream, description);
        }
        finally
        {
            // Direct3D copies the initial data when the buffer is created, so the stream is
            // released on success as well as on failure.
            stream.Dispose();
        }
    }
}
