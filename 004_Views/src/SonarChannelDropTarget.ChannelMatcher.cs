/*
 * The channel list as the slots' source, and the rule that puts a track's channels into the layout's
 * slots.
 */
using LorroZo.Core;

public sealed partial class SonarChannelDropTarget : SonarChannelSource
{
    private sealed partial class ChannelMatcher
    {
        /// <summary>
        /// Whether the view model's channel goes into the slot: port side-scan (or a composite side-scan)
        /// into Port, starboard side-scan into Starboard, down-scan into Downscan, and the down-looking
        /// sonars into Bathymetry. A match names the slot after the view model's channel.
        /// </summary>
        public bool Matches(SonarChannelViewModel viewModel)
        {
            bool matches;
            switch (Channel)
            {
                case eSonarChannel.Port:
                    matches = viewModel.Channel == eSonarChannel.DportSidescan || viewModel.Channel == eSonarChannel.SportSidescan;
                    break;
                case eSonarChannel.Starboard:
                    matches = viewModel.Channel == eSonarChannel.DstbdSidescan;
                    break;
                case eSonarChannel.Bathymetry:
                    matches = viewModel.Channel == eSonarChannel.Primary || viewModel.Channel == eSonarChannel.Secondary
                              || viewModel.Channel == eSonarChannel.SocketChirp || viewModel.Channel == eSonarChannel.multichannel;
                    break;
                default:
                    matches = viewModel.Channel == Channel;
                    break;
            }
            if (matches)
                Channel = viewModel.Channel;
            return matches;
        }
    }
}
