/*
 * Stand-in for gong-wpf-dragdrop's attached properties: an items control with IsDragSource lets its
 * items be dragged; one with IsDropTarget hands drags over it and drops on it to its DropHandler,
 * showing the adorner the handler asks for over the item under the pointer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public static class DragDrop
    {
        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop));

        private static Adorner adorner;

        public static bool GetIsDragSource(UIElement element) => (bool)element.GetValue(IsDragSourceProperty);

        public static void SetIsDragSource(UIElement element, bool value) => element.SetValue(IsDragSourceProperty, value);

        public static bool GetIsDropTarget(UIElement element) => (bool)element.GetValue(IsDropTargetProperty);

        public static void SetIsDropTarget(UIElement element, bool value) => element.SetValue(IsDropTargetProperty, value);

        public static IDropTarget GetDropHandler(UIElement element) => (IDropTarget)element.GetValue(DropHandlerProperty);

        public static void SetDropHandler(UIElement element, IDropTarget value) => element.SetValue(DropHandlerProperty, value);

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A drag starts on the first mouse move with the left button down over an item, with
            // no minimum drag distance, unlike gong-wpf-dragdrop, which waits until the pointer
            // passes the system drag threshold.
            if (d is ItemsControl items && (bool)e.NewValue)
                items.PreviewMouseMove += (sender, args) =>
                {
                    if (args.LeftButton != MouseButtonState.Pressed)
                        return;
                    var container = ContainerAt(items, args.GetPosition(items));
                    if (container != null)
                        System.Windows.DragDrop.DoDragDrop(items, new DataObject(typeof(object), items.ItemContainerGenerator.ItemFromContainer(container)), DragDropEffects.Move);
                };
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ItemsControl items) || !(bool)e.NewValue)
                return;
            items.AllowDrop = true;
            items.DragOver += (sender, args) =>
            {
                DropInfo info = Info(items, args);
                // With no DropHandler set, nothing is accepted here, unlike gong-wpf-dragdrop,
                // which falls back to its default drop handler.
                GetDropHandler(items)?.DragOver(info);
                args.Effects = info.Effects;
                ShowAdorner(info);
                args.Handled = true;
            };
            items.DragLeave += (sender, args) => ShowAdorner(null);
            items.Drop += (sender, args) =>
            {
                ShowAdorner(null);
                DropInfo info = Info(items, args);
                IDropTarget handler = GetDropHandler(items);
                handler?.DragOver(info);
                if (info.Effects != DragDropEffects.None)
                    handler?.Drop(info);
                args.Handled = true;
            };
        }

        private static DropInfo Info(ItemsControl items, DragEventArgs args)
        {
            var container = ContainerAt(items, args.GetPosition(items));
            return new DropInfo
            {
                Data = args.Data.GetData(typeof(object)),
                TargetItem = container == null ? null : items.ItemContainerGenerator.ItemFromContainer(container),
                Container = container
            };
        }

        private static UIElement ContainerAt(ItemsControl items, Point position)
        {
            var hit = items.InputHitTest(position) as DependencyObject;
            while (hit != null && hit != items)
            {
                if (hit is UIElement element && items.ItemContainerGenerator.ItemFromContainer(hit) != DependencyProperty.UnsetValue)
                    return element;
                hit = VisualTreeHelper.GetParent(hit);
            }
            return null;
        }

        private static void ShowAdorner(DropInfo info)
        {
            if (adorner != null)
                AdornerLayer.GetAdornerLayer(adorner.AdornedElement)?.Remove(adorner);
            adorner = null;
            if (info?.DropTargetAdorner != null && info.Container != null)
            {
                adorner = (Adorner)Activator.CreateInstance(info.DropTargetAdorner, info.Container, info);
                AdornerLayer.GetAdornerLayer(info.Container)?.Add(adorner);
            }
        }

        private sealed class DropInfo : IDropInfo
        {
            public object Data { get; set; }
            public object TargetItem { get; set; }
            public UIElement Container { get; set; }
            public Type DropTargetAdorner { get; set; }
            public DragDropEffects Effects { get; set; }
        }
    }
}
