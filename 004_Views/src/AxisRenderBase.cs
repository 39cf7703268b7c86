/*
 * Base of the plot's rulers: redraws when asked, with the tick pens, the strip's background and the
 * conversions between metres and the depth units the user chose.
 */
using System;
using System.Windows.Media;
using LorroZo.Core.Geo;
using LorroZo.Core.Utils;
using Views;

public abstract class AxisRenderBase : LayerVisualBase
{
    protected static readonly Pen MajorTickPen = Freeze(new Pen(Brushes.White, 2));
    protected static readonly Pen MinorTickPen = Freeze(new Pen(Brushes.White, 1));
    protected static readonly Brush BackgroundBrush = Freeze(new SolidColorBrush(Color.FromArgb(128, 0, 0, 0)));

    // what the ruler was last drawn for
    protected double LastHeight, LastWidth, LastLowerLimit, LastUpperLimit;
    protected eDepthUnitsSetting LastDepthSetting;

    protected AxisRenderBase(SonarPlotBase plot)
        : base(plot)
    {
    }

    protected SonarPlotBase Plot => Owner;

    public abstract void OnRender();

    public override void Refresh()
    {
        OnRender();
    }

    protected static double ToDisplayUnits(double metres)
    {
        return UnitsFormatter.depth_in_unit(metres * 100.0, TrackWorkspace.Instance.DepthDisplaySetting);
    }

    protected static double FromDisplayUnits(double depth)
    {
        return UnitsFormatter.depth_in_units_to_depth_cm(depth, TrackWorkspace.Instance.DepthDisplaySetting) / 100.0;
    }

    /// <summary>
    /// The step of 1, 2 or 5 times a power of ten nearest above the given one.
    /// </summary>
    protected static double RoundToNiceStep(double step)
    {
        if (step <= 0 || double.IsNaN(step) || double.IsInfinity(step))
            return 1;
        double power = Math.Pow(10, Math.Floor(Math.Log10(step)));
        double fraction = step / power;
        return (fraction <= 1 ? 1 : fraction <= 2 ? 2 : fraction <= 5 ? 5 : 10) * power;
    }

    private static T Freeze<T>(T freezable) where T : System.Windows.Freezable
    {
        freezable.Freeze();
        return freezable;
    }
}
