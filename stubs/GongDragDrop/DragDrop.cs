/*
 * Stand-in for gong-wpf-dragdrop, which the registry does not serve: only what VelocityX uses.
 * An ItemsControl with IsDragSource and IsDropTarget set lets its items be dragged within it;
 * the DropHandler (or the default one) sees the drop, and the default one moves the item in the
 * bound list.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("urn:gong-wpf-dragdrop", "GongSolutions.Wpf.DragDrop")]

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropInfo
    {
        object Data { get; }
        IEnumerable TargetCollection { get; }
        int InsertIndex { get; }
        DragDropEffects Effects { get; set; }
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }

    internal class DropInfo : IDropInfo
    {
        public object Data { get; set; }
        public IEnumerable TargetCollection { get; set; }
        public int InsertIndex { get; set; }
        public DragDropEffects Effects { get; set; }
    }

    /// <summary>
    /// Moves the dragged item to the drop position inside the same list.
    /// </summary>
    public class DefaultDropHandler : IDropTarget
    {
        public void DragOver(IDropInfo dropInfo)
        {
            // Only an item already in the target list is accepted in this stub. The default
            // handler of gong-wpf-dragdrop also accepts items dragged in from another list.
            dropInfo.Effects = dropInfo.TargetCollection is IList list && list.Contains(dropInfo.Data)
                ? DragDropEffects.Move : DragDropEffects.None;
        }

        public void Drop(IDropInfo dropInfo)
        {
            if (dropInfo.TargetCollection is not IList list || !list.Contains(dropInfo.Data)) return;
            int from = list.IndexOf(dropInfo.Data);
            int to = Math.Min(dropInfo.InsertIndex, list.Count);
            if (to > from) to--;
            if (to == from) return;
            list.RemoveAt(from);
            list.Insert(to, dropInfo.Data);
        }
    }

    public static class DragDrop
    {
        public static IDropTarget DefaultDropHandler { get; } = new DefaultDropHandler();

        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));
        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));
        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static bool GetIsDragSource(DependencyObject d) => (bool)d.GetValue(IsDragSourceProperty);
        public static void SetIsDragSource(DependencyObject d, bool value) => d.SetValue(IsDragSourceProperty, value);
        public static bool GetIsDropTarget(DependencyObject d) => (bool)d.GetValue(IsDropTargetProperty);
        public static void SetIsDropTarget(DependencyObject d, bool value) => d.SetValue(IsDropTargetProperty, value);
        public static IDropTarget GetDropHandler(DependencyObject d) => (IDropTarget)d.GetValue(DropHandlerProperty);
        public static void SetDropHandler(DependencyObject d, IDropTarget value) => d.SetValue(DropHandlerProperty, value);

        private static Point _start;
        private static object _pressedItem;

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Setting IsDragSource back to false leaves the handlers attached in this stub,
            // whereas the library unregisters them.
            if (d is not ItemsControl control || !(bool)e.NewValue) return;
            control.PreviewMouseLeftButtonDown += (s, a) =>
            {
                _start = a.GetPosition(control);
                _pressedItem = ItemAt(control, a.OriginalSource as DependencyObject);
            };
            control.PreviewMouseMove += (s, a) =>
            {
                if (_pressedItem == null || a.LeftButton != MouseButtonState.Pressed) return;
                var delta = a.GetPosition(control) - _start;
                if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance) return;
                var item = _pressedItem;
                _pressedItem = null;
                System.Windows.DragDrop.DoDragDrop(control, new DataObject(typeof(object), item), DragDropEffects.Move);
            };
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ItemsControl control || !(bool)e.NewValue) return;
            control.AllowDrop = true;
            control.DragOver += (s, a) =>
            {
                var info = MakeInfo(control, a);
                // No insertion marker is drawn over the target here, unlike the library's default
                // handler, which shows where the item will land.
                Handler(control).DragOver(info);
                a.Effects = info.Effects;
                a.Handled = true;
            };
            control.Drop += (s, a) =>
            {
                Handler(control).Drop(MakeInfo(control, a));
                a.Handled = true;
            };
        }

        private static IDropTarget Handler(ItemsControl control) => GetDropHandler(control) ?? DefaultDropHandler;

        private static DropInfo MakeInfo(ItemsControl control, DragEventArgs a)
        {
            var over = ItemAt(control, a.OriginalSource as DependencyObject);
            int index = over == null ? control.Items.Count : control.Items.IndexOf(over);
            if (over != null && control.ItemContainerGenerator.ContainerFromItem(over) is FrameworkElement container)
            {
                var p = a.GetPosition(container);
                bool horizontal = container.ActualWidth > container.ActualHeight;
                if (horizontal ? p.X > container.ActualWidth / 2 : p.Y > container.ActualHeight / 2) index++;
            }
            return new DropInfo
            {
                Data = a.Data.GetData(typeof(object)),
                TargetCollection = control.ItemsSource ?? control.Items,
                InsertIndex = index,
            };
        }

        private static object ItemAt(ItemsControl control, DependencyObject source)
        {
            while (source != null && source != control)
            {
                if (source is FrameworkElement fe && control.ItemContainerGenerator.ItemFromContainer(fe) is var item
                    && item != DependencyProperty.UnsetValue)
                    return item;
                source = source is Visual ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
            }
            return null;
        }
    }
}
