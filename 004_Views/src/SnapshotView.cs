/*
 * The part of the main window that snapshots are taken of; while a snapshot is made it can show a
 * panel with the track's name and the time of the snapshot.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Views;

public sealed class SnapshotView : ContentControl
{
    private readonly TextBlock _dataPanel = new TextBlock
    {
        Background = new SolidColorBrush(Color.FromArgb(160, 0, 0, 0)),
        Foreground = Brushes.White,
        Padding = new Thickness(6),
        HorizontalAlignment = HorizontalAlignment.Left,
        // At the top: the snapshot leaves out the view's bottom 40 rows.
        VerticalAlignment = VerticalAlignment.Top
    };

    private object _content;

    public void PrepareSnapshot(bool showDataPanel)
    {
        if (!showDataPanel)
            return;
        _content = Content;
        Content = null;
        _dataPanel.Text = TrackWorkspace.Instance.TrackName + "  " + DateTime.Now.ToString("g");
        var grid = new Grid();
        grid.Children.Add(new ContentPresenter { Content = _content });
        grid.Children.Add(_dataPanel);
        Content = grid;
    }

    public void EndSnapshot()
    {
        if (_content == null)
            return;
        ((Grid)Content).Children.Clear();
        Content = _content;
        _content = null;
    }
}
