/*
 * Wraps the panel's content in a hover controller that slides it, starting visible; the panel
 * keeps the controller in a field for its lifetime.
 */
using DevComponents.WPF.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Views
{
    public partial class SlidingPanelView : UserControl
    {
        private SlidingHoverController slidingController;
        public SlidingPanelView()
        {
            InitializeComponent();
            slidingController = new SlidingHoverController(ContentBorder, SlidingContent, SlidingContentControlState.Visible);
        }
    }
}
