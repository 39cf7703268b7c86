/*
 * Samples the mouse position relative to an element every 20 ms on the element's dispatcher, so
 * GetMouseDelta gives the movement over the last interval. Positions (100, 50) then (104, 47) give
 * a delta of (4, -3).
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

public sealed class MouseDragTracker
{
  private Point old_location = new Point();
  private Point curr_location = new Point();
  private FrameworkElement monitored_element;
  private DispatcherTimer timer;

  internal MouseDragTracker(FrameworkElement monitored_element)
  {
    this.monitored_element = monitored_element;
    this.curr_location = Mouse.GetPosition(monitored_element);
    this.old_location = this.curr_location;
    // This DispatcherTimer constructor starts the timer at once; Stop ends it when the drag does.
    this.timer = new DispatcherTimer(TimeSpan.FromMilliseconds(20), DispatcherPriority.Normal, this.timerTick, monitored_element.Dispatcher);
  }

  private void timerTick(object sender, EventArgs e)
  {
    this.old_location = this.curr_location;
    this.curr_location = Mouse.GetPosition(this.monitored_element);
  }

  internal void Stop()
  {
    this.timer.Stop();
  }

  internal Vector GetMouseDelta()
  {
    return this.curr_location - this.old_location;
  }
}
