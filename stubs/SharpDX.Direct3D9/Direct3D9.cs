/*
 * Stand-in for SharpDX.Direct3D9 (no package is served; Direct3D 9 itself is part of Windows): the
 * Direct3D 9Ex object, its device, a texture and a texture's surface, with the calls the program
 * makes. Each wraps the COM interface of d3d9.dll and calls it through its method table. Where
 * d3d9.dll is missing (any machine but Windows) creating Direct3DEx throws NotSupportedException;
 * a failed call throws SharpDXException with its HRESULT.
 */
using System;
using System.Runtime.InteropServices;

namespace SharpDX.Direct3D9
{
    public class Direct3DEx : ComObject
    {
        private const int SdkVersion = 32; // D3D_SDK_VERSION

        public Direct3DEx() : base(Create())
        {
        }

        [DllImport("d3d9.dll")]
        private static extern int Direct3DCreate9Ex(int sdkVersion, out IntPtr direct3D);

        private static IntPtr Create()
        {
            try
            {
                new Result(Direct3DCreate9Ex(SdkVersion, out IntPtr direct3D)).CheckError();
                return direct3D;
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                throw new NotSupportedException("Direct3D 9Ex (d3d9.dll) is not available on this machine.", ex);
            }
        }
    }

    public class Device : ComObject
    {
        internal Device(IntPtr nativePointer) : base(nativePointer)
        {
        }
    }

    public class DeviceEx : Device
    {
        public DeviceEx(Direct3DEx direct3D, int adapter, DeviceType deviceType, IntPtr controlHandle, CreateFlags createFlags, PresentParameters presentParameters)
            : base(Create(direct3D, adapter, deviceType, controlHandle, createFlags, presentParameters))
        {
        }

        private static unsafe IntPtr Create(Direct3DEx direct3D, int adapter, DeviceType deviceType, IntPtr focusWindow, CreateFlags flags, PresentParameters parameters)
        {
            if (direct3D == null)
                throw new ArgumentNullException(nameof(direct3D));
            IntPtr device;
            // IDirect3D9Ex::CreateDeviceEx, no full-screen display mode.
            var call = (delegate* unmanaged[Stdcall]<IntPtr, int, DeviceType, IntPtr, CreateFlags, PresentParameters*, void*, IntPtr*, int>)Native.Method(direct3D, 20);
            new Result(call(direct3D.NativePointer, adapter, deviceType, focusWindow, flags, &parameters, null, &device)).CheckError();
            return device;
        }
    }

    public class Texture : ComObject
    {
        /// <summary>
        /// A non-zero sharedHandle opens the resource another device shares under it; zero with
        /// the default pool creates a shareable one and returns its handle.
        /// </summary>
        public Texture(Device device, int width, int height, int levelCount, Usage usage, Format format, Pool pool, ref IntPtr sharedHandle)
            : base(Create(device, width, height, levelCount, usage, format, pool, ref sharedHandle))
        {
        }

        private static unsafe IntPtr Create(Device device, int width, int height, int levelCount, Usage usage, Format format, Pool pool, ref IntPtr sharedHandle)
        {
            if (device == null)
                throw new ArgumentNullException(nameof(device));
            IntPtr texture;
            // IDirect3DDevice9::CreateTexture
            var call = (delegate* unmanaged[Stdcall]<IntPtr, int, int, int, Usage, Format, Pool, IntPtr*, IntPtr*, int>)Native.Method(device, 23);
            fixed (IntPtr* handle = &sharedHandle)
                new Result(call(device.NativePointer, width, height, levelCount, usage, format, pool, &texture, handle)).CheckError();
            return texture;
        }

        /// <summary>The device that made this texture (a new reference each time).</summary>
        public unsafe Device Device
        {
            get
            {
                IntPtr device;
                // IDirect3DResource9::GetDevice
                var call = (delegate* unmanaged[Stdcall]<IntPtr, IntPtr*, int>)Native.Method(this, 3);
                new Result(call(NativePointer, &device)).CheckError();
                return new Device(device);
            }
        }

        public unsafe Surface GetSurfaceLevel(int level)
        {
            IntPtr surface;
            // IDirect3DTexture9::GetSurfaceLevel
            var call = (delegate* unmanaged[Stdcall]<IntPtr, int, IntPtr*, int>)Native.Method(this, 18);
            new Result(call(NativePointer, level, &surface)).CheckError();
            return new Surface(surface);
        }
    }

    public class Surface : ComObject
    {
        internal Surface(IntPtr nativePointer) : base(nativePointer)
        {
        }
    }

    internal static class Native
    {
        /// <summary>The address of a COM method: the object's method table, at the slot of d3d9.h.</summary>
        internal static unsafe IntPtr Method(ComObject target, int slot)
        {
            if (target.NativePointer == IntPtr.Zero)
                throw new ObjectDisposedException(target.GetType().Name);
            return (*(IntPtr**)target.NativePointer)[slot];
        }
    }
}
