/*
 * Reports viewport scale, offsets and zoom as floats, and takes the WPF rectangle to fit through
 * SetBounds.
 */
using System.Windows;

internal interface IViewportMetrics
{
    float Scale();
    float OffsetX();
    float OffsetY();
    float Zoom();
    void SetBounds(Rect bounds);
}
