/*
 * The dialog that asks whether to go on after the helper program has run: OK answers true.
 */
using System.Windows;

namespace Views
{
    public sealed partial class StartupDialogWindow : Window
    {
        public StartupDialogWindow()
        {
            InitializeComponent();
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
