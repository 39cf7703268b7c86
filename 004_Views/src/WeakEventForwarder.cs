/*
 * Adapts a typed handler to IWeakEventListener so that it can be registered with a WPF weak event
 * manager.
 */
using System;
using System.Windows;

public sealed class WeakEventForwarder<T> : IWeakEventListener where T : EventArgs
{
  private readonly EventHandler<T> handler;

  public WeakEventForwarder(EventHandler<T> handler)
  {
    this.handler = handler;
  }

  bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
  {
    T args = e as T;
    if (args == null)
    {
      // Arguments of another type are reported as not handled.
      return false;
    }
    this.handler(sender, args);
    return true;
  }
}
