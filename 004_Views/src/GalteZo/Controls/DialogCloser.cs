/*
 * Lets a binding or code set a window's DialogResult through an attached property: a new value
 * fires the change callback, which copies it onto the window.
 */
using System.Windows;

namespace GalteZo.Controls
{
    public static class DialogCloser
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached(
                "DialogResult",
                typeof(bool?),
                typeof(DialogCloser),
                new PropertyMetadata(DialogResultChanged));

        private static void DialogResultChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var window = d as Window;
            // Targets that are not windows are ignored; a non-null DialogResult closes a window
            // shown with ShowDialog.
            if (window != null)
                window.DialogResult = e.NewValue as bool?;
        }
        public static void SetDialogResult(Window target, bool? value)
        {
            target.SetValue(DialogResultProperty, value);
        }
    }
}
