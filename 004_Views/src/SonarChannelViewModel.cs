/*
 * One sonar channel in the viewer: its track channel, the depth window shown (upper and lower limit,
 * in metres), the time scale (ms per pixel) and its display settings. The plot that shows it reads
 * and changes these; changes are announced by property name.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using GalteZo.SonarViewer;
using GalteZo.UserSettings;
using LorroZo.Core;
using LorroZo.Models;
using LorroZo.ViewModels;

public class SonarChannelViewModel : INotifyPropertyChanged
{
    public static readonly double MinimumHorizontalScale = 0.5;
    public static readonly double MaximumHorizontalScale = 2000;

    private bool _visible = true;
    private double _horizontalScale = 80;
    private double _upperLimit, _lowerLimit;
    private Size _renderSize;
    private float _contrast = 1, _brightness, _autoGain = 0.8f;
    private bool _noiseReduction;
    private eNoiseReduction _noiseReductionPasses;
    private Palette _palette;

    public SonarChannelViewModel(TrackChannel trackChannel, eSonarChannel channel, SonarViewModel viewModel)
    {
        TrackChannel = trackChannel;
        Channel = channel;
        SonarViewerViewModel = viewModel;
        _palette = PaletteServer.Instance.palette_for_sonar_channel(channel) ?? PaletteServer.Instance.DefaultPrimarySonarPalette;
        AutoFit = true;
    }

    public static SonarChannelViewModel Create(eSonarChannel channel, TrackChannel trackChannel, SonarViewModel viewModel)
    {
        return new SonarChannelViewModel(trackChannel, channel, viewModel);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public TrackChannel TrackChannel { get; }

    public eSonarChannel Channel { get; }

    public SonarViewModel SonarViewerViewModel { get; }

    /// <summary>
    /// The plot that shows the channel.
    /// </summary>
    public SonarPlotBase Visual { get; private set; }

    public void AttachVisual(SonarPlotBase plot)
    {
        Visual = plot;
    }

    public bool Visible
    {
        get { return _visible; }
        set
        {
            _visible = value;
            RaisePropertyChanged("Visible");
        }
    }

    public int MinTimeMS => TrackChannel.sonar_index_info.min_time;

    public int MaxTimeMS => TrackChannel.sonar_index_info.max_time;

    /// <summary>
    /// Milliseconds per pixel.
    /// </summary>
    public double HorizontalScale
    {
        get { return _horizontalScale; }
        set
        {
            _horizontalScale = Math.Max(MinimumHorizontalScale, Math.Min(MaximumHorizontalScale, value));
            RaisePropertyChanged("HorizontalScale");
            RaisePropertyChanged("Width_ms");
        }
    }

    public Size RenderSize
    {
        set
        {
            _renderSize = value;
            RaisePropertyChanged("Width_ms");
        }
    }

    /// <summary>
    /// The time shown across the plot.
    /// </summary>
    public double Width_ms => _horizontalScale * (double.IsInfinity(_renderSize.Width) ? 0 : _renderSize.Width);

    public double MinUpperLimit => TrackChannel.sonar_index_info.min_range;

    public double MaxLowerLimit => TrackChannel.sonar_index_info.max_range;

    public double UpperLimit
    {
        get { return _upperLimit; }
        set
        {
            _upperLimit = value;
            RaisePropertyChanged("UpperLimit");
        }
    }

    public double LowerLimit
    {
        get { return _lowerLimit; }
        set
        {
            _lowerLimit = value;
            RaisePropertyChanged("LowerLimit");
        }
    }

    public double Height => LowerLimit - UpperLimit;

    /// <summary>
    /// The top of the depth window; moving it keeps the window's height, within the recorded range.
    /// </summary>
    public double VerticalPosition
    {
        get { return UpperLimit; }
        set
        {
            double height = Height;
            double top = Math.Max(MinUpperLimit, Math.Min(MaxLowerLimit - height, value));
            UpperLimit = top;
            LowerLimit = top + height;
        }
    }

    /// <summary>
    /// Setting true shows the whole recorded range.
    /// </summary>
    public bool AutoFit
    {
        set
        {
            if (value)
            {
                UpperLimit = MinUpperLimit;
                LowerLimit = Math.Max(MinUpperLimit + GetMinimumHeight(), MaxLowerLimit);
            }
        }
    }

    public void GetScaledBoundaries(out double max, out double min)
    {
        max = MaxLowerLimit;
        min = MinUpperLimit;
    }

    /// <summary>
    /// The smallest depth window, metres.
    /// </summary>
    public static double GetMinimumHeight()
    {
        return 1.0;
    }

    public float Contrast => _contrast;

    public float Brightness => _brightness;

    public float AutoGain => _autoGain;

    public bool NoiseReduction => _noiseReduction;

    public eNoiseReduction NoiseReductionPasses => _noiseReductionPasses;

    public Palette Palette => _palette;

    /// <summary>
    /// Takes the stored display settings of the channel.
    /// </summary>
    public void Merge(SonarChannelSettings settings)
    {
        _contrast = settings.Contrast;
        _brightness = settings.Brightness;
        _autoGain = settings.AutoGain;
        _noiseReduction = settings.NoiseReduction;
        _noiseReductionPasses = settings.NoiseReductionPasses;
        _palette = PaletteServer.Instance.Palettes.FirstOrDefault(p => p.Identifier == settings.PaletteIdentifier) ?? _palette;
        HorizontalScale = settings.HorizontalZoom;
        Visible = settings.Visible;
        RaisePropertyChanged("MonochromeBrightness");
    }

    /// <summary>
    /// Stores the channel's display settings.
    /// </summary>
    public void Update(SonarChannelSettings settings)
    {
        settings.Contrast = _contrast;
        settings.Brightness = _brightness;
        settings.AutoGain = _autoGain;
        settings.NoiseReduction = _noiseReduction;
        settings.NoiseReductionPasses = _noiseReductionPasses;
        settings.PaletteIdentifier = _palette?.Identifier;
        settings.HorizontalZoom = HorizontalScale;
        settings.Visible = Visible;
    }

    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
