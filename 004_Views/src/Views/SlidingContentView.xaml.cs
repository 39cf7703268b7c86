/*
 * Loads the view's markup, then hands its border and sliding control to a panel controller that
 * starts closed.
 */
using System.Windows.Controls;
using DevComponents.WPF.Controls;

namespace Views
{
    public sealed partial class SlidingContentView : UserControl
    {
        SlidingHoverController _panel_controller;

        public SlidingContentView()
        {
            InitializeComponent();
            // Must come after InitializeComponent, since contentBorder and slidingContent are only
            // set once the markup loads.
            _panel_controller = new SlidingHoverController(contentBorder, slidingContent, SlidingContentControlState.Closed);
        }
    }
}
