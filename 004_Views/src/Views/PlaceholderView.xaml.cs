/*
 * Code-behind for an empty user control; only its markup is loaded.
 */
using System.Windows.Controls;

namespace Views
{
    public sealed partial class PlaceholderView : UserControl
    {
        public PlaceholderView()
        {
            InitializeComponent();
        }
    }
}
