/*
 * Shows where a dragged sonar channel would go: a frame over the channel slot under the mouse.
 */
using System.Windows;
using System.Windows.Media;
using GongSolutions.Wpf.DragDrop;

public sealed class ChannelDropAdorner : DropTargetAdorner
{
    private static readonly Pen Frame;

    static ChannelDropAdorner()
    {
        Frame = new Pen(Brushes.Orange, 3);
        Frame.Freeze();
    }

    public ChannelDropAdorner(UIElement adornedElement, IDropInfo dropInfo)
        : base(adornedElement, dropInfo)
    {
        IsHitTestVisible = false;
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        drawingContext.DrawRectangle(null, Frame, new Rect(AdornedElement.RenderSize));
    }
}
