/*
 * Draws a depth scale in a 45-pixel strip at the plot's right edge, with ticks at a rounded step
 * and a label on every fifth tick. It redraws only when the plot size, the depth limits or the
 * depth display units have changed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

public sealed class VerticalDepthRulerRenderer : AxisRenderBase
{
	public VerticalDepthRulerRenderer(SonarPlotBase plot)
		: base(plot)
	{
	}

	public override void OnRender()
	{
		if (LastHeight != Plot.RenderSize.Height || LastWidth != Plot.RenderSize.Width || LastLowerLimit != Plot.LowerLimit || LastUpperLimit != Plot.UpperLimit || LastDepthSetting != Views.TrackWorkspace.Instance.DepthDisplaySetting)
		{
			LastDepthSetting = Views.TrackWorkspace.Instance.DepthDisplaySetting;
			LastWidth = Plot.RenderSize.Width;
			LastHeight = Plot.RenderSize.Height;
			LastLowerLimit = Plot.LowerLimit;
			LastUpperLimit = Plot.UpperLimit;
			if (LastHeight != 0.0 && LastLowerLimit - LastUpperLimit > 0.0)
			{
				DrawingContext context = RenderOpen();
				// Aims for one tick per 20 pixels: 30 m over 600 pixels gives 1 m before
				// RoundToNiceStep is applied.
				double step = FromDisplayUnits(RoundToNiceStep(ToDisplayUnits(Plot.LowerLimit - Plot.UpperLimit) / LastHeight * 20.0));
				double majorStep = 5.0 * step;
				double left = Plot.RenderSize.Width - 45.0;
				Rect background = new Rect(left, 0.0, 45.0, LastHeight);
				context.DrawRectangle(BackgroundBrush, null, background);
				double tolerance = 0.0001;
				// Starts at the step multiple after UpperLimit: an UpperLimit of 2.3 with a step
				// of 1 gives 3.
				double depth = step + (int)(Plot.UpperLimit / step) * step;
				while (depth < Plot.LowerLimit)
				{
					double screenY = Plot.ToScreenPoint(0, depth).Value.Y;
					// The small offset and the tolerance absorb rounding drift from repeated
					// addition when testing for multiples of five steps.
					if (Math.Abs((Math.Abs(depth) + 1e-05) % majorStep) < tolerance)
					{
						context.DrawLine(MajorTickPen, new Point(left, screenY), new Point(left + 7.0, screenY));
						// Adding 0.001 before truncating snaps a drifted 9.9999 back to 10 for the
						// label.
						FormattedText label = new FormattedText(
							string.Format(ResourceStringLoader.GetString(535848986), Math.Abs(ToDisplayUnits((int)((depth + 0.001) / step) * step))),
							CultureInfo.GetCultureInfo(ResourceStringLoader.GetString(535849918)),
							FlowDirection.LeftToRight,
							new Typeface(new FontFamily(ResourceStringLoader.GetString(535849890)), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal),
							12.9,
							Brushes.White);
						context.DrawText(label, new Point(left + 10.0, screenY - 7.5));
					}
					else
					{
						context.DrawLine(MinorTickPen, new Point(left, screenY), new Point(left + 5.0, screenY));
					}
					depth += step;
				}
				context.Close();
			}
		}
	}
}
