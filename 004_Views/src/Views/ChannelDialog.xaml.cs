/*
 * A chromeless dialog window whose constructor only loads its XAML markup.
 */
using LorroZo.Core;
using DevComponents.WPF.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Views
{
    public partial class ChannelDialog : ChromelessWindow
    {
        public ChannelDialog()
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
