/*
 * Draws a ruler strip 35 units tall across the bottom of a sonar plot, placing each tick at the
 * screen x of its depth. Ticks step at a rounded interval from just past the upper limit to the
 * lower limit. Every fifth interval gets a longer tick and a bold white 12-point label. The last
 * plot size, depth limits and depth display setting act as a cache, so nothing is redrawn until
 * one of them changes.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

/// <summary>
/// Draws the depth ruler along the bottom of a sonar plot, redrawing only
/// when the plot size, depth limits or depth display setting change.
/// </summary>
public sealed class DepthRulerRenderer : AxisRenderBase
{
    public DepthRulerRenderer(SonarPlotBase plot)
        : base(plot)
    {
    }

    public override void OnRender()
    {
        double interval, rulerTop, depth;

        if (LastHeight != Plot.RenderSize.Height
            || LastWidth != Plot.RenderSize.Width
            || LastLowerLimit != Plot.LowerLimit
            || LastUpperLimit != Plot.UpperLimit
            || LastDepthSetting != Views.TrackWorkspace.Instance.DepthDisplaySetting)
        {
            // The cache is updated before the size check, so an undrawable state is not retried
            // until something changes again.
            LastDepthSetting = Views.TrackWorkspace.Instance.DepthDisplaySetting;
            LastWidth = Plot.RenderSize.Width;
            LastHeight = Plot.RenderSize.Height;
            LastLowerLimit = Plot.LowerLimit;
            LastUpperLimit = Plot.UpperLimit;

            // A zero width or a non-positive depth span draws nothing.
            if (Plot.RenderSize.Width != 0d && Plot.LowerLimit - Plot.UpperLimit > 0d)
            {
                DrawingContext drawingContext = RenderOpen();

                // The raw interval aims at one tick per 20 pixels: a display span of 100 on a
                // 1000-pixel width gives 100/1000*20 = 2 before rounding.
                interval = FromDisplayUnits(RoundToNiceStep(ToDisplayUnits(LastLowerLimit - LastUpperLimit) / LastWidth * 20d));

                double labelInterval = 5d * interval;
                rulerTop = Plot.RenderSize.Height - 35d;

                Rect rulerArea = new Rect(0d, rulerTop, LastWidth, 35d);
                drawingContext.DrawRectangle(BackgroundBrush, null, rulerArea);

                double tolerance = 0.0001;
                // The first tick is the next multiple of interval after UpperLimit: upper 3.7 with
                // interval 2 gives (int)1.85 = 1, so the first tick is at 4; an upper limit of
                // exactly 4 starts at 6.
                depth = interval + (int)(Plot.UpperLimit / interval) * interval;

                while (depth < Plot.LowerLimit)
                {
                    double tickX = Plot.ToScreenPoint(0, depth).Value.X;

                    // The 1e-05 nudge catches multiples that repeated addition left just short:
                    // with interval 2, 9.99999 still counts as 10 and becomes a major tick at
                    // label spacing 10.
                    if (Math.Abs((Math.Abs(depth) + 1e-05) % labelInterval) < tolerance)
                    {
                        drawingContext.DrawLine(MajorTickPen, new Point(tickX, rulerTop), new Point(tickX, rulerTop + 7d));

                        FormattedText label = new FormattedText(
                            string.Format(
                                ResourceStringLoader.GetString(535848986),
                                ToDisplayUnits((int)((Math.Abs(depth) + 1e-05) / interval) * interval)),
                            CultureInfo.GetCultureInfo(ResourceStringLoader.GetString(535849918)),
                            FlowDirection.LeftToRight,
                            new Typeface(
                                new FontFamily(ResourceStringLoader.GetString(535849890)),
                                FontStyles.Normal,
                                FontWeights.Bold,
                                FontStretches.Normal),
                            12d,
                            Brushes.White);

                        double halfLabelWidth = label.Width / 2d;
                        // The label is centered on its tick, 12.5 units below the top of the
                        // strip.
                        drawingContext.DrawText(label, new Point(tickX - halfLabelWidth, rulerTop + 12.5));
                    }
                    else
                    {
                        drawingContext.DrawLine(MinorTickPen, new Point(tickX, rulerTop), new Point(tickX, rulerTop + 5d));
                    }

                    depth += interval;
                }

                // Closing commits the drawing to the visual.
                drawingContext.Close();
            }
        }
    }
}
