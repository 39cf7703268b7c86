/*
 * The waypoint manager window; it closes when its view model asks to be closed.
 */
using LorroZo.Core;
using DevComponents.WPF.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Views
{
    public partial class WaypointManagerWindow : ChromelessWindow
    {
        public WaypointManagerWindow()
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
