/*
 * Watches an element's PreviewTouchDown and raises the registered handlers when a touch lands
 * within 40 units of the previous touch and less than 0.7 seconds after it. The constructor
 * subscribes at once. The stopwatch and the previous position are shared state that every touch
 * updates, so each touch is judged only against the one just before it. Handlers are added and
 * removed with compare-exchange loops.
 */
using System;
using System.Collections.Generic;
using System.Windows;

/// <summary>
/// Listens to TouchDown events and notifies a wrapped event handler when a double-touch was performed.
/// </summary>
internal sealed class DoubleTapDetector
{
    // Time since the last event
    private readonly System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

    // Location of last event
    private Point previousTouchPosition;

    // The element we're listening for touches on.
    private FrameworkElement element;


    public DoubleTapDetector(FrameworkElement element)
    {
        this.element = element;
        element.PreviewTouchDown += element_PreviewTouchDown;
    }


    // Event backing
    private EventHandler doubleTouch;

    /// <summary>
    /// The loop re-reads and retries if another thread swapped the delegate between the read and
    /// the exchange, so no concurrent add is lost.
    /// </summary>
    public void AddTappedHandler(EventHandler value)
    {
        EventHandler originalHandler, newHandler;
        do
        {
            originalHandler = this.doubleTouch;
            newHandler = (EventHandler)Delegate.Combine(originalHandler, value);
        }
        while (System.Threading.Interlocked.CompareExchange(ref this.doubleTouch, newHandler, originalHandler) != originalHandler);
    }

    public void RemoveTappedHandler(EventHandler value)
    {
        EventHandler originalHandler, newHandler;
        do
        {
            originalHandler = this.doubleTouch;
            newHandler = (EventHandler)Delegate.Remove(originalHandler, value);
        }
        while (System.Threading.Interlocked.CompareExchange(ref this.doubleTouch, newHandler, originalHandler) != originalHandler);
    }

    protected void RaiseTapped(System.Windows.Input.TouchEventArgs e)
    {
        if (this.doubleTouch != null)
            this.doubleTouch(this, e);
    }

    // Determines if the touch down event looks like a double touch.
    private bool IsDoubleTouch(System.Windows.Input.TouchEventArgs e)
    {
        var position = e.GetTouchPoint(this.element).Position;

        // The distance is measured in the element's coordinates; on the very first touch the
        // previous position is still the default (0,0).
        bool spatial = PointExtensions.DistanceTo(position, this.previousTouchPosition) < 40;

        // The position and the stopwatch are updated on every touch, even one that completes a
        // double tap, so three quick taps in one spot raise two events.
        previousTouchPosition = position;

        var elapsed = sw.Elapsed;
        sw.Restart();

        // Before the first Restart the stopwatch has never run and Elapsed is zero, so the first
        // touch can never count; for example touches 0.5 s and 10 units apart qualify, but 0.8 s
        // apart do not.
        bool temporal = elapsed != TimeSpan.Zero && elapsed < TimeSpan.FromSeconds(0.7);

        return spatial && temporal;
    }

    // When the element gets a PreviewTouchDown event, check whether it was a double touch, and notify our event.
    void element_PreviewTouchDown(object sender, System.Windows.Input.TouchEventArgs e)
    {
        if (IsDoubleTouch(e))
            RaiseTapped(e);
    }
}
