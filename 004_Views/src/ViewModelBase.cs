/*
 * Base of the view models that windows bind to: property-change notices, and a request to close the
 * window that shows the view model.
 */
using System;
using System.ComponentModel;

public class ViewModelBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raised when the view model asks to be closed; the window showing it closes.
    /// </summary>
    public event EventHandler CloseRequested;

    public ViewModelBase()
    {
    }

    public void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Tells bindings that every property may have changed.
    /// </summary>
    public void NotifyPropertyChanged()
    {
        RaisePropertyChanged(string.Empty);
    }

    public void RequestClose()
    {
        CloseRequested?.Invoke(this, EventArgs.Empty);
    }
}
