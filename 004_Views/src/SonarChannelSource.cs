/*
 * The list of channel slots, as a slot asks it.
 */
using LorroZo.Core;

public interface SonarChannelSource
{
    bool HasOtherVisibleChannel(eSonarChannel channel);
}
