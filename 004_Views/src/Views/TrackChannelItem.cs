/*
 * A sonar channel view model that adds nothing to its base, passing the track channel, channel id
 * and parent view model straight through.
 */
using LorroZo.Core;
using LorroZo.Models;
using System.Windows.Controls;

namespace Views
{
    public class TrackChannelItem : SonarChannelViewModel
    {
        public TrackChannelItem(TrackChannel trackChannel, eSonarChannel channel, SonarViewModel viewModel) : base(trackChannel, channel, viewModel)
        { }
    }
}
