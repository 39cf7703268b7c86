/*
 * The slot of a channel that the track lacks: listed without a view model, on the shared channel base
 * with bottom smoothing turned off.
 */
namespace Views
{
    public sealed class MissingChannelSlot : ChannelViewModelBase
    {
        public MissingChannelSlot(LorroZo.Core.eSonarChannel channel, SonarChannelSource channel_source)
            : base(channel, channel_source, null)
        {
            _do_smooth_bottom = false;
        }
    }
}
