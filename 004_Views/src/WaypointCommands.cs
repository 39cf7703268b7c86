/*
 * Command that saves the workspace's waypoints file and closes the view only when the save reports
 * success.
 */
using System;
using Views;

internal sealed class WaypointCommands : ViewModelBase
{
  public RelayCommand SaveWaypoints
  {
    get
    {
      return new RelayCommand(new Action<object>(this.ExecuteSaveWaypoints));
    }
  }

  private void ExecuteSaveWaypoints(object parameter)
  {
    if (TrackWorkspace.Instance.SaveWaypointsFile())
    {
      this.RequestClose();
    }
  }
}
