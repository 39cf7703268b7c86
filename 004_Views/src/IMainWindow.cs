/*
 * The main window as the workspace sees it: the view that snapshots are taken of.
 */
public interface IMainWindow
{
    SnapshotView SnapshotView { get; }
}
