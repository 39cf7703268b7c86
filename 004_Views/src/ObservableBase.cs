using System;
using System.ComponentModel;
using System.Diagnostics;

/// <summary>
/// Base for view models that raise PropertyChanged by property name.
/// </summary>
public abstract class ObservableBase : INotifyPropertyChanged
{
    private bool _throwOnInvalidPropertyName;

    /// <summary>
    /// Because of Conditional("DEBUG"), calls to this method are removed from non-DEBUG builds,
    /// including evaluation of their arguments. The name is checked against the instance's
    /// properties through TypeDescriptor.
    /// </summary>
    [Conditional("DEBUG")]
    [DebuggerStepThrough]
    public void VerifyPropertyName(string propertyName)
    {
        if (TypeDescriptor.GetProperties(this)[propertyName] == null)
        {
            string message = "Invalid property name: " + propertyName;
            if (ShouldThrowOnInvalidProperty())
            {
                throw new Exception(message);
            }
        }
    }

    /// <summary>
    /// Returns the field, which starts false, so an unknown name only builds a message unless a
    /// subclass overrides this.
    /// </summary>
    protected virtual bool ShouldThrowOnInvalidProperty()
    {
        return _throwOnInvalidPropertyName;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Copying the delegate to a local first means a handler removed between the null check and the
    /// call cannot cause a NullReferenceException.
    /// </summary>
    protected virtual void RaisePropertyChanged(string propertyName)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
        {
            var e = new PropertyChangedEventArgs(propertyName);
            handler(this, e);
        }
    }
}
