/*
 * Arguments of a click notice (ClickHandler).
 */
using System;

public sealed class ClickInfo : EventArgs
{
}
