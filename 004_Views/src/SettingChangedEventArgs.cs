/*
 * Arguments of a display-settings change (SettingChangedHandler): one flag, HasChanged, that event
 * handlers can set or read.
 */
using System;

public sealed class SettingChangedEventArgs : EventArgs
{
    public bool HasChanged;
}
