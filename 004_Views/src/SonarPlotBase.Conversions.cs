/*
 * Abstract conversions each derived plot supplies between screen points, time positions, values
 * and per-index geographic coordinates; the base class's zoom and input handlers rely on them.
 */
using LorroZo.Core.Geo;
using System;
using System.Windows;

public abstract partial class SonarPlotBase
	: FrameworkElement
{
	public abstract GPSCoordinate ToGeoCoordinate(double position, int index);

	public abstract Nullable<Point> ToScreenPoint(int index, double position);

	public abstract double PointToTime(Point screenPt);

	protected abstract double HeightToValue(double height);

	protected abstract double TimePerPixel(double width);

	public abstract double SpanBetween(Point point1, Point point2);

	public abstract double PointToValue(Point screenPt);

	public abstract GPSCoordinate WorldCoordinatesAt(Point screenPt);

	protected abstract AxisRenderBase CreateAxis();

}
