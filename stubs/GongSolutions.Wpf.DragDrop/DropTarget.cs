/*
 * Stand-in for gong-wpf-dragdrop (GongSolutions.Wpf.DragDrop, before 3.0): what a drop handler
 * implements, the drag state it is handed, and the base of the adorner it may ask for.
 */
using System;
using System.Windows;
using System.Windows.Documents;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropTarget
    {
        /// <summary>Sets Effects (and DropTargetAdorner) to accept the drag, or leaves None.</summary>
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }

    public interface IDropInfo
    {
        /// <summary>The dragged item.</summary>
        object Data { get; }

        /// <summary>The item under the pointer, or null over empty space.</summary>
        object TargetItem { get; }

        /// <summary>A DropTargetAdorner subclass to show over the target, or null for none.</summary>
        Type DropTargetAdorner { get; set; }

        DragDropEffects Effects { get; set; }
    }

    public abstract class DropTargetAdorner : Adorner
    {
        protected DropTargetAdorner(UIElement adornedElement, IDropInfo dropInfo) : base(adornedElement)
        {
            DropInfo = dropInfo;
            IsHitTestVisible = false;
        }

        public IDropInfo DropInfo { get; }
    }
}
