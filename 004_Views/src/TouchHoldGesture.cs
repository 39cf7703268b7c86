/*
 * Detects a touch-and-hold on an element. TouchDown starts a 750 ms dispatcher timer, replacing
 * any earlier one, and TouchUp or any manipulation movement stops and discards it. When the timer
 * ticks, the registered hold handlers are called with this object as sender and the touch-down
 * arguments. The handler list is updated with a compare-and-swap loop so that changes made from
 * several threads are not lost.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

internal sealed class TouchHoldGesture
{
  private FrameworkElement monitored_element;
  private DispatcherTimer timer;
  private TouchEventArgs touchDownArgs;
  private EventHandler holdHandlers;

  public TouchHoldGesture(FrameworkElement monitored_element)
  {
    this.monitored_element = monitored_element;
    monitored_element.TouchDown += new EventHandler<TouchEventArgs>(monitored_element_TouchDown);
    monitored_element.TouchUp += new EventHandler<TouchEventArgs>(monitored_element_TouchUp);
    monitored_element.ManipulationDelta += new EventHandler<ManipulationDeltaEventArgs>(monitored_element_ManipulationDelta);
  }

  private void monitored_element_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
  {
    if (this.timer != null)
    {
      this.timer.Stop();
      this.timer = null;
    }
  }

  private void monitored_element_TouchUp(object sender, TouchEventArgs e)
  {
    if (this.timer != null)
    {
      this.timer.Stop();
      this.timer = null;
    }
  }

  private void monitored_element_TouchDown(object sender, TouchEventArgs e)
  {
    if (this.timer != null)
    {
      this.timer.Stop();
      this.timer = null;
    }
    this.touchDownArgs = e;
    // The timer starts on construction and keeps ticking every 750 ms until touch up or a
    // manipulation stops it, so a long hold calls the handlers repeatedly.
    this.timer = new DispatcherTimer(TimeSpan.FromMilliseconds(750), DispatcherPriority.Normal, this.timer_Tick, monitored_element.Dispatcher);
  }

  private void timer_Tick(object sender, EventArgs e)
  {
    if (this.touchDownArgs != null && this.holdHandlers != null)
    {
      this.holdHandlers(this, this.touchDownArgs);
    }
  }

  public void AddHoldHandler(EventHandler value)
  {
    EventHandler original;
    EventHandler transformed;
    // If another thread changed the delegate between the read and the exchange, the exchange fails
    // and the combine is retried on the new value.
    do
    {
      original = this.holdHandlers;
      transformed = (EventHandler)System.Delegate.Combine(original, value);
    }
    while (original != System.Threading.Interlocked.CompareExchange(ref this.holdHandlers, transformed, original));
  }

  public void RemoveHoldHandler(EventHandler value)
  {
    EventHandler original;
    EventHandler transformed;
    do
    {
      original = this.holdHandlers;
      transformed = (EventHandler)System.Delegate.Remove(original, value);
    }
    while (original != System.Threading.Interlocked.CompareExchange(ref this.holdHandlers, transformed, original));
  }
}
