/*
 * Stand-in for SharpDX.Direct3D9 (no package is served; Direct3D 9 itself is part of Windows): the
 * enumerations and the presentation settings the program passes to Direct3D 9Ex, with the values
 * and layout of the d3d9.h constants and D3DPRESENT_PARAMETERS.
 */
using System;
using System.Runtime.InteropServices;

namespace SharpDX.Direct3D9
{
    public enum DeviceType
    {
        Hardware = 1
    }

    [Flags]
    public enum CreateFlags
    {
        FpuPreserve = 0x2,
        Multithreaded = 0x4,
        HardwareVertexProcessing = 0x40
    }

    public enum SwapEffect
    {
        Discard = 1
    }

    public enum PresentInterval
    {
        Default = 0
    }

    [Flags]
    public enum Usage
    {
        RenderTarget = 0x1
    }

    public enum Pool
    {
        Default = 0
    }

    public enum Format
    {
        Unknown = 0,
        A8R8G8B8 = 21,
        A8 = 28,
        A2B10G10R10 = 31,
        G16R16 = 34,
        A16B16G16R16 = 36,
        L8 = 50,
        R16F = 111,
        G16R16F = 112,
        A16B16G16R16F = 113,
        R32F = 114,
        G32R32F = 115,
        A32B32G32R32F = 116,
        Dxt1 = 0x31545844,
        Dxt3 = 0x33545844,
        Dxt5 = 0x35545844
    }

    /// <summary>D3DPRESENT_PARAMETERS; the members the program leaves alone stay zero.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PresentParameters
    {
#pragma warning disable 169
        private int backBufferWidth, backBufferHeight, backBufferFormat, backBufferCount, multiSampleType, multiSampleQuality;
        public SwapEffect SwapEffect;
        public IntPtr DeviceWindowHandle;
        private int windowed;
        private int enableAutoDepthStencil, autoDepthStencilFormat, flags, fullScreenRefreshRateInHz;
        public PresentInterval PresentationInterval;
#pragma warning restore 169

        public bool Windowed
        {
            get => windowed != 0;
            set => windowed = value ? 1 : 0;
        }
    }
}
