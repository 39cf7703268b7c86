/*
 * A message box: it shows its data context as text, with an OK button.
 */
using LorroZo.Core;
using DevComponents.WPF.Controls;
using System.Windows;

namespace Views
{
    public partial class InfoMessageWindow : ChromelessWindow
    {
        public InfoMessageWindow()
        {
            InitializeComponent();
        }
    }
}
