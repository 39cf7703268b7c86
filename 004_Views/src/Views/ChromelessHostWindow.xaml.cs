/*
 * Code-behind that loads the markup of a chromeless window hosting one content view.
 */
using DevComponents.WPF.Controls;

namespace Views
{
    public sealed partial class ChromelessHostWindow : ChromelessWindow
    {
        public ChromelessHostWindow()
        {
            InitializeComponent();
            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is ViewModelBase viewModel)
                    viewModel.CloseRequested += (s, a) => Close();
            };
        }
    }
}
