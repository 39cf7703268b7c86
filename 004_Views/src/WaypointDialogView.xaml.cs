/*
 * The content of the waypoint dialog window.
 */
using System.Windows.Controls;

public sealed partial class WaypointDialogView : UserControl
{
    public WaypointDialogView()
    {
        InitializeComponent();
    }
}
