/*
 * An action that the undo manager can take back and do again.
 */
using System;

public interface IUndoAction
{
    /// <summary>
    /// Takes the action back; null when it cannot be undone.
    /// </summary>
    Action undo { get; }

    void redo();

    string title();
}
