/*
 * Stand-in for DevComponents' SlidingContentControl (DotNetBar for WPF) and its states, without
 * the sliding animation: Closed hides the content, Visible shows it at its own width, OpenWide
 * stretches it across the width its parent gives.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    public enum SlidingContentControlState
    {
        Closed,
        Visible,
        OpenWide
    }

    public class SlidingContentControl : ContentControl
    {
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
            nameof(State), typeof(SlidingContentControlState), typeof(SlidingContentControl),
            new FrameworkPropertyMetadata(SlidingContentControlState.Visible, (d, e) => ((SlidingContentControl)d).ApplyState()));

        public SlidingContentControl()
        {
            ApplyState();
        }

        public SlidingContentControlState State
        {
            get => (SlidingContentControlState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        private void ApplyState()
        {
            Visibility = State == SlidingContentControlState.Closed ? Visibility.Collapsed : Visibility.Visible;
            HorizontalAlignment = State == SlidingContentControlState.OpenWide ? HorizontalAlignment.Stretch : HorizontalAlignment.Left;
        }
    }
}
