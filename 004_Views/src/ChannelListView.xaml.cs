/*
 * The list of the sonar panel's channel slots.
 */
using System.Windows.Controls;

public sealed partial class ChannelListView : UserControl
{
    public ChannelListView()
    {
        InitializeComponent();
    }
}
