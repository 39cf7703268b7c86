/*
 * Code-behind for a chromeless dialog window built on DevComponents controls.
 */
using System.Windows;
using DevComponents.WPF.Controls;

namespace Views
{
    public sealed partial class DialogWindow : ChromelessWindow
    {
        public DialogWindow()
        {
            InitializeComponent();
        }

        private void OnContinue(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
