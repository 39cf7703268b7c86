/*
 * Property-change arguments that also carry the value involved, read through GetValue.
 */
using System.ComponentModel;

public sealed class ValueChangedEventArgs : PropertyChangedEventArgs
{
    private readonly object value;

    public ValueChangedEventArgs(object value, string propertyName) : base(propertyName)
    {
        this.value = value;
    }

    public object GetValue()
    {
        return this.value;
    }
}
