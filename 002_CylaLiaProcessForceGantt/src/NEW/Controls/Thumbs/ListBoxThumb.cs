/*
 * A WPF thumb that lets the user reorder a ListBox's items by dragging one of them. On drag start
 * it finds its enclosing ListBox and ListBoxItem, selects that item and keeps its DataContext as
 * the dragged item. On each drag delta it hit-tests the mouse point inside the ListBox and walks
 * templated parents to find the ListBoxItem there. It then moves the dragged item to that item's
 * index in the ListBox's ObservableCollection<T> source. The hitTestResult list is shared between
 * the hit-test callback and the lookup helpers.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using CylaLia.ProcessForce.Gantt.Controls;
using CylaLia.ProcessForce.Gantt.UI.Helpers;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs
{
    public class ListBoxThumb<T> : Thumb
    {
        private ListBox ParentListBox;
        private ListBoxItem listboxItem;
        private List<System.Windows.Media.HitTestResult> hitTestResult;
        private T Item;

        /// <summary>
        /// Handlers are removed before being added, so applying the template more than once does
        /// not attach them twice.
        /// </summary>
        public override void OnApplyTemplate()
        {
            DragStarted -= _DragStarted;
            DragDelta -= _DragDelta;
            DragCompleted -= _DragCompleted;
            base.OnApplyTemplate();
            DragDelta += _DragDelta;
            DragStarted += _DragStarted;
            DragCompleted += _DragCompleted;
        }

        /// <summary>
        /// Hit-test callback that records every visual under the point and continues, so all layers
        /// are collected and not just the topmost.
        /// </summary>
        private HitTestResultBehavior HitTestResultProvider(HitTestResult result)
        {
            hitTestResult.Add(result);
            return HitTestResultBehavior.Continue;
        }

        /// <summary>
        /// Follows TemplatedParent links for at most MaxDepth steps and compares exact runtime
        /// types, so a subclass of t does not match; with MaxDepth 4 the element and up to four
        /// templated parents are checked.
        /// </summary>
        private bool IsTemplateParentOfListBoxItem(FrameworkElement element, int MaxDepth, Type t)
        {
            if (element == null) return false;
            if (element.GetType() == t) return true;
            if (MaxDepth == 0) return false;
            if (element.TemplatedParent == null) return false;
            return IsTemplateParentOfListBoxItem(element.TemplatedParent as FrameworkElement, --MaxDepth, t);
        }

        /// <summary>
        /// Same walk as IsTemplateParentOfListBoxItem, but returns the matching element cast to T1,
        /// or null.
        /// </summary>
        private T1 GetTemplateParentOfListBoxItem<T1>(FrameworkElement element, int MaxDepth) where T1 : FrameworkElement
        {
            if (element == null) return null;
            if (element.GetType() == typeof(T1)) return (T1)element;
            if (MaxDepth == 0) return null;
            if (element.TemplatedParent == null) return null;
            return GetTemplateParentOfListBoxItem<T1>(element.TemplatedParent as FrameworkElement, --MaxDepth);
        }

        /// <summary>
        /// Uses the first recorded hit whose templated-parent chain reaches a ListBoxItem within
        /// four steps; returns null when nothing was hit or no hit qualifies.
        /// </summary>
        private ListBoxItem GetListBox()
        {
            if (hitTestResult.Count == 0) return null;
            var hit = hitTestResult.FirstOrDefault(p => IsTemplateParentOfListBoxItem((p.VisualHit as FrameworkElement), 4, typeof(ListBoxItem)));

            if (hit != null) return GetTemplateParentOfListBoxItem<ListBoxItem>(hit.VisualHit as FrameworkElement, 4);
            return null;
        }

        private void _DragCompleted(object sender, DragCompletedEventArgs e)
        {
        }

        private void _DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Canvas.Left only affects layout when the item's panel is a Canvas; the value is the
            // cumulative horizontal change since the drag started.
            System.Windows.Controls.Canvas.SetLeft(listboxItem, e.HorizontalChange);
            var itemUnderDragCursor = GetListBoxItem(out _, ParentListBox);
            // Nothing moves while the cursor is over the dragged item itself or over no item.
            if (itemUnderDragCursor != listboxItem && itemUnderDragCursor != null)
            {
                ObservableCollection<T> items = GetCollection();

                int draggedItemIndex = items.IndexOf(Item);
                int targetItemIndex = items.IndexOf((T)itemUnderDragCursor.DataContext);

                // Move removes and reinserts the item; with A B C D, moving index 1 to 3 gives A C
                // D B.
                items.Move(draggedItemIndex, targetItemIndex);
            }
        }

        private ObservableCollection<T> GetCollection()
        {
            // A collection view is unwrapped to its SourceCollection; either branch yields null if
            // the source is not an ObservableCollection<T>.
            if (ParentListBox.ItemsSource is ICollectionView)
                return ((ParentListBox.ItemsSource as ICollectionView).SourceCollection as ObservableCollection<T>);
            else
                return ParentListBox.ItemsSource as ObservableCollection<T>;
        }

        private ListBoxItem GetListBoxItem(out Point position, ListBox lbox)
        {
            // The list is replaced on every call so hits from an earlier delta are not reused.
            position = Mouse.GetPosition(lbox);
            hitTestResult = new List<HitTestResult>();
            VisualTreeHelper.HitTest(lbox, null, HitTestResultProvider, new PointHitTestParameters(position));
            return GetListBox();
        }

        private void _DragStarted(object sender, DragStartedEventArgs e)
        {
            // These fields are set here and read by _DragDelta, so a delta depends on a preceding
            // drag start.
            ParentListBox = (ListBox)UIHelpers.FindObject(this, typeof(ListBox));

            listboxItem = (ListBoxItem)UIHelpers.FindObject(this, typeof(ListBoxItem));

            this.listboxItem.IsSelected = true;
            this.Item = (T)base.DataContext;
        }
    }
}
