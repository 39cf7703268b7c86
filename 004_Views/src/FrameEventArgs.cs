/*
 * Carries per-frame data to render event handlers: the time since the last update, the time spent
 * rendering, the render size and the target image source, each read and written through a method
 * pair. The constructor resets the timestamp to zero. The other values start as a zero span, a
 * zero size and null.
 */
using System;
using System.Windows;

public sealed class FrameEventArgs : EventArgs
{
	private TimeSpan _msSinceLastUpdate;
	private TimeSpan _msSpentRendering;
    private Size _renderSize;

    /// <summary>
    /// Stays null until RenderContext(value) sets it.
    /// </summary>
    private DirectXImageSource _rt = null;

	public FrameEventArgs()
	{
		Timestamp(TimeSpan.Zero);
	}

	public TimeSpan Timestamp()
    {
        return _msSinceLastUpdate;
    }

	public void Timestamp(TimeSpan value)
    {
        _msSinceLastUpdate = value;
    }

    public TimeSpan Elapsed()
    {
        return _msSpentRendering;
    }

	public void Elapsed(TimeSpan value)
    {
        _msSpentRendering = value;
    }

    public Size RenderSize()
    {
        return _renderSize;
    }

    public void RenderSize(Size value)
    {
        _renderSize = value;
    }

    public DirectXImageSource RenderContext()
    {
        return _rt;
    }

    public void RenderContext(DirectXImageSource value)
    {
        _rt = value;
    }
}
