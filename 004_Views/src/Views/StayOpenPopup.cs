/*
 * A popup that swallows the left click which closes it, so that click goes no further.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
namespace Views
{
    public class StayOpenPopup : Popup
    {
        public StayOpenPopup() {}
        /// <summary>
        /// The open state is compared before and after base handling. Only a click that closed the
        /// popup is marked handled; clicks that leave it open route normally.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e) { bool wasOpen = IsOpen; base.OnPreviewMouseLeftButtonDown(e); if (wasOpen && !IsOpen) { e.Handled = true; } }
    }
}
