/*
 * The waypoint dialog window, which hosts the waypoint dialog view; it closes when its view model
 * asks to be closed.
 */
using DevComponents.WPF.Controls;

namespace Views
{
    public sealed partial class WaypointDialogWindow : ChromelessWindow
    {
        public WaypointDialogWindow()
        {
            InitializeComponent();
            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is ViewModelBase viewModel)
                    viewModel.CloseRequested += (s, a) => Close();
            };
        }
    }
}
