/*
 * Code-behind for the startup panel user control; it only initializes its components.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using LorroZo.Core;

namespace Views
{
    public sealed partial class StartupPanel : UserControl
    {
        public StartupPanel()
        {
            InitializeComponent();
        }
    }
}
