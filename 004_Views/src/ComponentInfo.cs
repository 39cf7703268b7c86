/*
 * The map visuals a layer added and removed.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Carries the map visuals added and removed in one change. Single-visual callers get one-element
/// lists, and a null argument becomes an empty list, so neither property is ever null.
/// </summary>
public sealed class ComponentInfo : EventArgs
{
    /// <summary>
    /// For example, (v, null) gives Added holding only v and an empty Removed.
    /// </summary>
    public ComponentInfo(MercatorVisualBase added, MercatorVisualBase removed)
        : this(added == null ? null : new List<MercatorVisualBase> { added }, removed == null ? null : new List<MercatorVisualBase> { removed })
    {
    }

    public ComponentInfo(List<MercatorVisualBase> added, List<MercatorVisualBase> removed)
    {
        Added = added ?? new List<MercatorVisualBase>();
        Removed = removed ?? new List<MercatorVisualBase>();
    }

    public List<MercatorVisualBase> Added { get; }

    public List<MercatorVisualBase> Removed { get; }
}
