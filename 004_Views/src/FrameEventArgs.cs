/*
 * Carries per-frame data to render event handlers: the frame's timestamp, the time since the last
 * frame, the render size and the target image source, each read and written through a method
 * pair. The constructor resets the timestamp to zero. The other values start as a zero span, a
 * zero size and null.
 */
using System;
using System.Windows;

public sealed class FrameEventArgs : EventArgs
{
	private TimeSpan _timestamp;
	private TimeSpan _elapsed;
    private Size _renderSize;

    /// <summary>
    /// Stays null until RenderContext(value) sets it.
    /// </summary>
    private DirectXImageSource _renderContext = null;

	public FrameEventArgs()
	{
		Timestamp(TimeSpan.Zero);
	}

	public TimeSpan Timestamp()
    {
        return _timestamp;
    }

	public void Timestamp(TimeSpan value)
    {
        _timestamp = value;
    }

    public TimeSpan Elapsed()
    {
        return _elapsed;
    }

	public void Elapsed(TimeSpan value)
    {
        _elapsed = value;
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
        return _renderContext;
    }

    public void RenderContext(DirectXImageSource value)
    {
        _renderContext = value;
    }
}
