/*
 * Opens a sliding panel when the pointer enters a host element, then polls every 100 ms whether
 * the cursor is inside the panel's screen rectangle. The first miss starts a one-second close
 * timer, and any later hit cancels it. Closing stops both timers, restores the resting state and
 * re-enables the hit testing that entry disabled.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DevComponents.WPF.Controls;

internal sealed class SlidingHoverController
{
	private FrameworkElement element;

	private SlidingContentControl slidingControl;

	private SlidingContentControlState restingState;

	private DispatcherTimer pollTimer;

	private DispatcherTimer closeTimer;

	private Rect controlBounds;

	
	internal SlidingHoverController(FrameworkElement element, SlidingContentControl slidingControl, SlidingContentControlState restingState = SlidingContentControlState.Closed)
	{
		this.element = element;
		this.slidingControl = slidingControl;
		this.restingState = restingState;
		slidingControl.State = restingState;
		this.element.MouseEnter += OnMouseEnter;
	}

	private void OnMouseEnter(object sender, MouseEventArgs e)
	{
		if (pollTimer != null)
		{
			pollTimer.Stop();
		}
		slidingControl.State = SlidingContentControlState.OpenWide;
		HitTestSuspender.GetInstance().DisableHitTest();
		UpdateBounds();
		// This constructor starts the timer immediately. The previous poll timer was stopped
		// above, so repeated entries leave only one timer polling.
		pollTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(100.0), DispatcherPriority.Normal, OnPollTick, element.Dispatcher);
	}

	private void UpdateBounds()
	{
		Point topLeft = slidingControl.PointToScreen(new Point(0.0, 0.0));
		Point bottomRight = slidingControl.PointToScreen(new Point(slidingControl.ActualWidth, slidingControl.ActualHeight));
		controlBounds = new Rect(topLeft, bottomRight);
	}

	
	public static Point GetMousePosition()
	{
		System.Drawing.Point position = System.Windows.Forms.Control.MousePosition;
		return new Point(position.X, position.Y);
	}

	private void OnPollTick(object sender, EventArgs e)
	{
		bool cursorInside = false;
		try
		{
			// The bounds were captured on entry. If this throws, cursorInside stays false and only
			// IsMouseOver can keep the panel open.
			cursorInside = controlBounds.Contains(GetMousePosition());
		}
		catch (Exception)
		{
		}
		if (cursorInside || slidingControl.IsMouseOver)
		{
			if (closeTimer != null)
			{
				closeTimer.Stop();
				closeTimer = null;
			}
			return;
		}
		// Only the first miss creates the timer, so later misses don't restart the one-second
		// countdown.
		if (closeTimer == null)
		{
			closeTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(1000.0), DispatcherPriority.Normal, OnCloseTimerTick, element.Dispatcher);
		}
	}

	private void OnCloseTimerTick(object sender, EventArgs e)
	{
		pollTimer.Stop();
		pollTimer = null;
		closeTimer.Stop();
		closeTimer = null;
		slidingControl.State = restingState;
		HitTestSuspender.GetInstance().EnableHitTest();
	}
}
