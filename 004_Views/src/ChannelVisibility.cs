/*
 * A slot of the sonar channel panel: which channel it holds, whether it is shown, and the channel's
 * view model when the track has that channel. A slot without a channel starts hidden; the last shown
 * channel cannot be hidden.
 */
using System.ComponentModel;
using System.Windows.Media;
using LorroZo.Core;

public class ChannelVisibility : INotifyPropertyChanged
{
    private readonly SonarChannelSource _source;
    private bool _visible;
    private Brush _background;

    public ChannelVisibility(eSonarChannel channel, SonarChannelSource source, SonarChannelViewModel viewModel)
    {
        Channel = channel;
        _source = source;
        ChannelViewModel = viewModel;
        _visible = viewModel != null;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public eSonarChannel Channel { get; }

    /// <summary>
    /// The channel's view model, or null when the track lacks the channel.
    /// </summary>
    public object ChannelViewModel { get; }

    public bool Available => ChannelViewModel != null;

    public bool Visible
    {
        get { return _visible; }
        set
        {
            if (!value && _visible && !_source.HasOtherVisibleChannel(Channel))
                return;
            _visible = value;
            RaisePropertyChanged("Visible");
        }
    }

    /// <summary>
    /// A picture of the channel's view, for the channel list.
    /// </summary>
    public Brush Background
    {
        get { return _background; }
        set
        {
            _background = value;
            RaisePropertyChanged("Background");
        }
    }

    private void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
