/*
 * The view of one sonar channel: a sonar plot, which takes the channel's view model from the data
 * context.
 */
using System.Windows.Controls;

namespace Views
{
    public sealed class ChannelView : Decorator
    {
        public ChannelView()
        {
            Child = new SonarPlot();
        }
    }
}
