/*
 * Lays out up to four sonar channel displays in a two-column grid. Positions 0 and 2 fill the rows
 * of the left column (LeftGrid), and positions 1 and 3 fill the rows of the right column
 * (RightGrid). When the data context becomes a SonarChannelDropTarget, one ChannelView is built
 * per available channel and painted back onto that channel through a VisualBrush. After that,
 * every source or channel-item change rebuilds the layout. A rebuild first collapses all rows,
 * columns and splitters to zero, then opens only what the visible channels occupy.
 */
using LorroZo.Core;
using LorroZo.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Views
{
    public partial class ChannelPanelView : UserControl
    {
        /// <summary>
        /// The current data context when it is a SonarChannelDropTarget, otherwise null; its
        /// listeners must be removed before it is replaced.
        /// </summary>
        private SonarChannelDropTarget channelSource;
        /// <summary>
        /// Recreated on every reset and added only when both rows of its column hold a visible
        /// channel.
        /// </summary>
        private GridSplitter leftSplitter;
        private GridSplitter rightSplitter;
        /// <summary>
        /// Keyed by channel id; read only through GetChannelViews, which creates it on first use.
        /// </summary>
        private Dictionary<eSonarChannel, ChannelView> channelViews;
        public ChannelPanelView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }
        private void OnLoaded(object sender, RoutedEventArgs e) { if (channelSource != null) RebuildLayout(); else ResetLayout(); }
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detach from the old source first so its events stop rebuilding this panel, then drop
            // its views and empty the grids.
            if (channelSource != null)
            {
                channelSource.RemoveChangeListener(OnSourceChanged);
                channelSource.Channels.ItemChanged -= OnChannelItemChanged;
                GetChannelViews().Clear();
                ResetLayout();
            }
            // Any other context type yields null, leaving the panel empty with no listeners.
            channelSource = e.NewValue as SonarChannelDropTarget;
            CreateChannelViews();
            if (channelSource != null)
            {
                // The layout is built once before listeners are attached, so the panel is correct
                // even if no change event ever arrives.
                RebuildLayout();
                channelSource.AddChangeListener(OnSourceChanged);
                channelSource.Channels.ItemChanged += OnChannelItemChanged;
            }
        }
        /// <summary>
        /// Zero widths and heights make unused rows and columns take no space. Fresh splitters are
        /// made because Children.Clear detaches the old ones.
        /// </summary>
        private void ResetLayout()
        {
            LeftGrid.Children.Clear();
            RightGrid.Children.Clear();
            MainGrid.ColumnDefinitions[0].Width = new GridLength(0);
            MainGrid.ColumnDefinitions[1].Width = new GridLength(0);
            LeftGrid.RowDefinitions[0].Height = new GridLength(0);
            LeftGrid.RowDefinitions[1].Height = new GridLength(0);
            RightGrid.RowDefinitions[0].Height = new GridLength(0);
            RightGrid.RowDefinitions[1].Height = new GridLength(0);
            MiddleSplitter.Visibility = Visibility.Collapsed;
            // With no row set it sits at the bottom of row 0, and CurrentAndNext resizes rows 0
            // and 1 against each other.
            leftSplitter = new GridSplitter
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                ResizeBehavior = GridResizeBehavior.CurrentAndNext,
                VerticalAlignment = VerticalAlignment.Bottom,
                Height = 15,
                Background = Brushes.Transparent
            };
            rightSplitter = new GridSplitter
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                ResizeBehavior = GridResizeBehavior.CurrentAndNext,
                VerticalAlignment = VerticalAlignment.Bottom,
                Height = 15,
                Background = Brushes.Transparent
            };
        }
        private void OnChannelItemChanged(object sender, EventArgs e) { RebuildLayout(); }
        private void OnSourceChanged(object sender, EventArgs e) { RebuildLayout(); }
        /// <summary>
        /// A position is alone when the other slot in its column is hidden: 0 pairs with 2, and 1
        /// pairs with 3. Any other position gives false. Example: IsAlone(1) with channel 3 hidden
        /// is true.
        /// </summary>
        private bool IsAlone(int position) { return position == 0 ? !IsChannelVisible(2) : position == 2 ? !IsChannelVisible(0) : position == 1 ? !IsChannelVisible(3) : position == 3 && !IsChannelVisible(1); }
        /// <summary>
        /// Null entries count as hidden, and Available is not checked here. RebuildLayout asks
        /// about positions 0 to 3, so Channels must hold at least four entries.
        /// </summary>
        private bool IsChannelVisible(int position)
        {
            if (channelSource.Channels[position] != null && channelSource.Channels[position].Visible)
                return true;
            return false;
        }
        private void RebuildLayout()
        {
            ResetLayout();
            for (int position = 0; position < channelSource.Channels.Count; position++)
            {
                var channel = channelSource.Channels[position];
                // Only available channels got a view in CreateChannelViews, so this filter keeps
                // the lookup in PlaceChannel from missing.
                if (channel != null && channel.Available && channel.Visible)
                    PlaceChannel(channel, position);
            }
            if (IsChannelVisible(0) && IsChannelVisible(2))
                LeftGrid.Children.Add(leftSplitter);
            if (IsChannelVisible(1) && IsChannelVisible(3))
                RightGrid.Children.Add(rightSplitter);
            // The middle splitter appears only when each column holds at least one visible
            // channel.
            if (IsChannelVisible(1) || IsChannelVisible(3))
                if (IsChannelVisible(0) || IsChannelVisible(2))
                    MiddleSplitter.Visibility = Visibility.Visible;
        }
        private Dictionary<eSonarChannel, ChannelView> GetChannelViews()
        {
            if (channelViews == null)
                channelViews = new Dictionary<eSonarChannel, ChannelView>();
            return channelViews;
        }
        private void CreateChannelViews()
        {
            if (channelSource == null)
                return;
            foreach (ChannelVisibility channel in channelSource.Channels)
                if (channel != null && channel.Available)
                {
                    // A repeated Channel value overwrites the earlier view. The brush mirrors the
                    // live view, so the channel's background follows what the view renders.
                    GetChannelViews()[channel.Channel] = new ChannelView { DataContext = channel.ChannelViewModel }; channel.Background = new VisualBrush(GetChannelViews()[channel.Channel]);
                }
        }
        /// <summary>
        /// Maps 0 to left-top, 2 to left-bottom, 1 to right-top and 3 to right-bottom. The inner
        /// grids have one column, hence column 0 throughout.
        /// </summary>
        private void PlaceChannel(ChannelVisibility channel, int position)
        {
            var view = GetChannelViews()[channel.Channel];
            switch (position)
            {
                case 0:
                    Grid.SetColumn(view, 0);
                    Grid.SetRow(view, 0);
                    LeftGrid.Children.Add(view);
                    break;
                case 1:
                    Grid.SetColumn(view, 0);
                    Grid.SetRow(view, 0);
                    RightGrid.Children.Add(view);
                    break;
                case 2:
                    Grid.SetColumn(view, 0);
                    Grid.SetRow(view, 1);
                    LeftGrid.Children.Add(view);
                    break;
                case 3:
                    Grid.SetColumn(view, 0);
                    Grid.SetRow(view, 1);
                    RightGrid.Children.Add(view);
                    break;
            }
            // Sizes are set after each placement, so later positions see the widths opened by
            // earlier ones.
            UpdateSizes(position);
        }
        /// <summary>
        /// Worked case with channels 0 and 2 visible. Placing 0: it is not alone, but column 0 is
        /// still 0 wide, so row 0 and column 0 become star. Placing 2: column 0 is now 1, so both
        /// rows get equal shares.
        /// </summary>
        private void UpdateSizes(int position)
        {
            switch (position)
            {
                default:
                    return;
                case 0:
                case 2:
                    // The zero-width check catches the first channel placed in a column, which
                    // must open that column.
                    if (IsAlone(position) || MainGrid.ColumnDefinitions[0].Width.Value == 0)
                    {
                        var row = position == 0 ? 0 : 1;
                        LeftGrid.RowDefinitions[row].Height = new GridLength(1, GridUnitType.Star);
                        MainGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                        // The other column is opened too if anything there is visible, so both
                        // columns share the width equally.
                        if (IsChannelVisible(1) || IsChannelVisible(3))
                            MainGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                        break;
                    }
                    LeftGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                    LeftGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                    break;
                case 1:
                case 3:
                    if (IsAlone(position) || MainGrid.ColumnDefinitions[1].Width.Value == 0)
                    {
                        var row = position == 1 ? 0 : 1;
                        RightGrid.RowDefinitions[row].Height = new GridLength(1, GridUnitType.Star);
                        MainGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                        if (IsChannelVisible(0) || IsChannelVisible(2))
                            MainGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                        break;
                    }
                    RightGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                    RightGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                    break;
            }
        }
    }
    /// <summary>
    /// Convert reports whether the bound value equals the parameter, for example "A" against "A"
    /// gives true. ConvertBack hands the parameter back only for true. Any other value returns
    /// Binding.DoNothing, leaving the source unchanged.
    /// </summary>
    public class EqualityValueConverter : IValueConverter
    {
        public EqualityValueConverter(){}
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) { return Equals(value, parameter); }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { return Equals(value, true) ? parameter : Binding.DoNothing; }
    }
}
