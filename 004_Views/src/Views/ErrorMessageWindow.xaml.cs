/*
 * The box that shows an error's message (its data context), with an OK button.
 */
using DevComponents.WPF.Controls;

namespace Views
{
    public sealed partial class ErrorMessageWindow : ChromelessWindow
    {
        public ErrorMessageWindow()
        {
            InitializeComponent();
        }
    }
}
