/*
 * A channel slot whose channel's bottom trace may be smoothed.
 */
using LorroZo.Core;

namespace Views
{
    public abstract class ChannelViewModelBase : ChannelVisibility
    {
        protected bool _do_smooth_bottom = true;

        protected ChannelViewModelBase(eSonarChannel channel, SonarChannelSource channel_source, SonarChannelViewModel viewModel)
            : base(channel, channel_source, viewModel)
        {
        }
    }
}
