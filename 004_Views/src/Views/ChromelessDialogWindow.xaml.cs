/*
 * Code-behind for a chromeless window whose markup adds no content; only InitializeComponent runs.
 */
using DevComponents.WPF.Controls;

namespace Views
{
    public sealed partial class ChromelessDialogWindow : ChromelessWindow
    {
        public ChromelessDialogWindow()
        {
            InitializeComponent();
        }
    }
}
