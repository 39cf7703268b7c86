/*
 * A chromeless channel info window; the constructor only loads its XAML markup.
 */
using LorroZo.Core;
using DevComponents.WPF.Controls;
using System.Windows;

namespace Views
{
    public partial class ChannelInfoWindow : ChromelessWindow
    {
        public ChannelInfoWindow()
        {
            InitializeComponent();
        }
    }
}
