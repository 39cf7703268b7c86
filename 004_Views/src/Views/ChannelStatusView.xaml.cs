/*
 * A channel status user control whose code-behind only loads its XAML.
 */
using LorroZo.Models;
using System.Windows;
using System.Windows.Controls;

namespace Views
{
    public partial class ChannelStatusView : UserControl
    {
        public ChannelStatusView()
        {
            InitializeComponent();
        }
    }
}
