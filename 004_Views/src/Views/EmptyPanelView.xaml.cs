/*
 * A code-behind that only loads its empty XAML user control.
 */
using LorroZo.Models;
using System.Windows.Controls;

namespace Views
{
    public partial class EmptyPanelView : UserControl
    {
        public EmptyPanelView() { InitializeComponent(); }
    }
}
