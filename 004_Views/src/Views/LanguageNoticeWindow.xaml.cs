/*
 * The notice, shown after the interface language is changed, that the new language shows at the
 * next start.
 */
using LorroZo.Models;
using LorroZo.Core;
using DevComponents.WPF.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Views
{
    public partial class LanguageNoticeWindow : ChromelessWindow
    {
        public LanguageNoticeWindow()
        {
            InitializeComponent();
        }
    }
}
