using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Views;

/// <summary>
/// Undo and redo history as two stacks of actions: new actions go onto the undo stack, and each
/// undo or redo moves one action from one stack to the other.
/// </summary>
public sealed class UndoRedoManager : ObservableBase
{
    Stack<IUndoAction> _undo;
    Stack<IUndoAction> _redo;

    public UndoRedoManager()
    {
    }

    public Stack<IUndoAction> UndoStack => _undo ?? (_undo = new Stack<IUndoAction>());
    public Stack<IUndoAction> RedoStack => _redo ?? (_redo = new Stack<IUndoAction>());

    /// <summary>
    /// Performs the action by calling its redo step.
    /// </summary>
    public void Execute(IUndoAction c)
    {
        c.redo();
        // Actions with no undo step still run, but they are not recorded and so cannot be undone.
        if (c.undo != null)
            this.UndoStack.Push(c);

        // Any new action empties the redo stack, since the undone branch of history no longer
        // follows from the current state.
        this.RedoStack.Clear();
    }

    /// <summary>
    /// Records an action that has already been done, so that it can be undone.
    /// </summary>
    public void Push(IUndoAction c)
    {
        this.UndoStack.Push(c);
        this.RedoStack.Clear();
    }

    /// <summary>
    /// Undoing with an empty stack does nothing. Otherwise the top action is reversed and becomes
    /// the first action to redo.
    /// </summary>
    public void Undo()
    {
        if (UndoStack.Count > 0)
        {
            var command = UndoStack.Pop();
            command.undo();
            RedoStack.Push(command);
        }
    }

    /// <summary>
    /// The mirror of Undo: the redone action goes back onto the undo stack, so it can be undone
    /// again.
    /// </summary>
    public void Redo()
    {
        if (RedoStack.Count > 0)
        {
            var command = RedoStack.Pop();
            command.redo();
            UndoStack.Push(command);
        }
    }

    /// <summary>
    /// These strings are the titles of the actions on top of the stacks; they are empty when a
    /// stack is empty.
    /// </summary>
    public string UndoString => UndoStack.Count > 0 ? UndoStack.Peek().title() : string.Empty;

    public string RedoString => RedoStack.Count > 0 ? RedoStack.Peek().title() : string.Empty;

    public bool CanUndo => UndoStack.Count > 0;

    public bool CanRedo => RedoStack.Count > 0;

    /// <summary>
    /// Builds two new menu items from the state at the moment of the call; headers, enabled flags
    /// and icon opacity are not bound, so the menu must be rebuilt after the stacks change.
    /// </summary>
    public IEnumerable<Object> CreateMenuItems()
    {
        var items = new List<Object>();

        items.Add(new MenuItem()
        {
            Header = CanUndo ? $"{StringResources.UndoHeader()} {UndoString}" : StringResources.NothingToUndoHeader(),
            Command = new RelayCommand(ExecuteUndo),
            IsEnabled = CanUndo,
            Icon = new Image()
            {
                Source = new BitmapImage(new Uri("pack://application:,,,/GalteZo;component/Images/16/undo2_16x16.png")),
                Opacity = CanUndo ? 1.0 : 0.7,
                Height = 16,
                Width = 16
            }
        });

        items.Add(new MenuItem()
        {
            Header = CanRedo ? $"{StringResources.RedoHeader()} {RedoString}" : StringResources.NothingToRedoHeader(),
            Command = new RelayCommand(ExecuteRedo),
            IsEnabled = CanRedo,
            Icon = new Image()
            {
                Source = new BitmapImage(new Uri("pack://application:,,,/GalteZo;component/Images/16/redo2_16x16.png")),
                Opacity = CanRedo ? 1.0 : 0.7,
                Height = 16,
                Width = 16
            }
        });


        return items;
    }

    void ExecuteUndo(object parameter)
    {
        Undo();
    }

    void ExecuteRedo(object parameter)
    {
        Redo();
    }
}
