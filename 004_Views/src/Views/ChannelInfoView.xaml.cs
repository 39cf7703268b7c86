/*
 * A channel info user control whose code-behind only loads its XAML.
 */
using LorroZo.Models;
using System.Windows.Controls;

namespace Views
{
    public partial class ChannelInfoView : UserControl
    {
        public ChannelInfoView()
        {
            InitializeComponent();
        }
    }
}
