/*
 * A chromeless channel settings window; its constructor only loads the XAML, and nothing else is
 * defined.
 */
using LorroZo.Models;
using LorroZo.Core;
using DevComponents.WPF.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Views
{
    public partial class ChannelSettingsWindow : ChromelessWindow
    {
        public ChannelSettingsWindow()
        {
            InitializeComponent();
        }
    }
}
