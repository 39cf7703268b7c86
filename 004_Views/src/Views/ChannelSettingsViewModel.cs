/*
 * Channel view model for channel settings, built on the shared channel base with bottom smoothing
 * turned off.
 */
namespace Views
{
    public sealed class ChannelSettingsViewModel : ChannelViewModelBase
    {
        public ChannelSettingsViewModel(LorroZo.Core.eSonarChannel channel, SonarChannelSource channel_source)
            : base(channel, channel_source, null)
        {
            _do_smooth_bottom = false;
        }
    }
}
