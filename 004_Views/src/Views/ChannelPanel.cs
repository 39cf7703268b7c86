/*
 * Code-behind for a user control that hosts a channel list view.
 */
using System.Windows;
using System.Windows.Controls;

namespace Views
{
    public sealed partial class ChannelPanel : UserControl
    {
        public ChannelPanel()
        {
            InitializeComponent();
        }
    }
}
