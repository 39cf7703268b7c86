/*
 * Stores map elements in lists keyed by an integer priority inside a SortedDictionary, so
 * enumeration runs from the lowest key upward and, within one key, in insertion order. A separate
 * counter gives the total without walking the groups; Add, Remove and Clear keep it in step.
 * GetAt, ToList and FindFirst all flatten the groups in that same order, so positions and search
 * results follow priority first and insertion second.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Keeps map elements grouped and ordered by priority.
/// </summary>
public sealed class PrioritizedItems
{
    /// <summary>
    /// The number of stored elements.
    /// </summary>
    private int count;

    /// <summary>
    /// The elements, grouped by priority.
    /// </summary>
    private readonly SortedDictionary<int, List<MapElement>> itemsByPriority = new SortedDictionary<int, List<MapElement>>();

    /// <summary>
    /// Removes all elements.
    /// </summary>
    public void Clear()
    {
        this.itemsByPriority.Clear();
        this.count = 0;
    }

    /// <summary>
    /// Adds an element with the given priority.
    /// </summary>
    public void Add(MapElement item, int priority)
    {
        // The group list is created on first use of a priority.
        if (!this.itemsByPriority.ContainsKey(priority))
        {
            this.itemsByPriority[priority] = new List<MapElement>();
        }

        // Duplicates are not checked; the same element can be stored twice, and each copy counts.
        this.itemsByPriority[priority].Add(item);
        this.count++;
    }

    /// <summary>
    /// Removes an element, dropping its priority group once it is empty.
    /// </summary>
    public bool Remove(MapElement item)
    {
        foreach (KeyValuePair<int, List<MapElement>> pair in this.itemsByPriority)
        {
            // Only the first matching occurrence, in the lowest-priority group that holds it, is
            // removed.
            if (pair.Value.Remove(item))
            {
                if (pair.Value.Count == 0)
                {
                    // The dictionary changes during the foreach, which is allowed here only
                    // because the method returns straight after, so the enumerator is never
                    // advanced again; keep that return directly after this change.
                    this.itemsByPriority.Remove(pair.Key);
                }

                this.count--;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Determines whether the element is stored.
    /// </summary>
    public bool Contains(MapElement item)
    {
        foreach (KeyValuePair<int, List<MapElement>> pair in this.itemsByPriority)
        {
            if (pair.Value.Contains(item))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Gets the number of stored elements.
    /// </summary>
    public int GetCount()
    {
        return this.count;
    }

    /// <summary>
    /// Gets the element at the given position in priority order.
    /// </summary>
    public MercatorVisualBase GetAt(int index)
    {
        int offset = 0;

        foreach (KeyValuePair<int, List<MapElement>> pair in this.itemsByPriority)
        {
            // Example: groups of 2 (priority 0) and 3 (priority 5), index 3: first group 0+2>3
            // fails and offset becomes 2; second group 2+3>3 holds and element [1] of that group
            // is returned.
            if (offset + pair.Value.Count > index)
            {
                return pair.Value[index - offset];
            }

            offset += pair.Value.Count;
        }

        // Reached when the index is at or beyond the count; a negative index instead makes the
        // first group's list indexer throw.
        throw new Exception(ResourceStringLoader.GetString(535850934));
    }

    /// <summary>
    /// Returns all elements in priority order.
    /// </summary>
    public List<MercatorVisualBase> ToList()
    {
        List<MercatorVisualBase> result = new List<MercatorVisualBase>();

        foreach (KeyValuePair<int, List<MapElement>> pair in this.itemsByPriority)
        {
            foreach (MercatorVisualBase item in pair.Value)
            {
                result.Add(item);
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the first element, in priority order, that matches the predicate.
    /// </summary>
    public MapElement FindFirst(Func<MapElement, bool> predicate)
    {
        foreach (KeyValuePair<int, List<MapElement>> pair in this.itemsByPriority)
        {
            // The predicate runs element by element in priority order and stops at the first
            // match; null is returned when nothing matches or nothing is stored.
            if (pair.Value != null)
            {
                MapElement match = pair.Value.FirstOrDefault(predicate);
                if (match != null)
                {
                    return match;
                }
            }
        }

        return null;
    }
}
