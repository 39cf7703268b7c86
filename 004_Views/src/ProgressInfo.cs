/*
 * Arguments of a progress notice (ProgressHandler).
 */
using System;

public sealed class ProgressInfo : EventArgs
{
}
