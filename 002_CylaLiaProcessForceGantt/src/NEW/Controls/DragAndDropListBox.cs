/*
 * Generic ListBox that lets the user reorder items of type T by dragging them. The constructor
 * gives every item container a style that allows drops and wires the press and drop handlers. A
 * press records the start point. A mouse move past the system drag distance hit-tests under the
 * pointer to find the item, then starts a move drag that carries the item's data context. A drop
 * on another item moves the dragged object within the bound ItemsSource list. The hit-test
 * callback fills a list field that the following lookup reads, so both run inside one mouse move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Media3D;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    /// <summary>
    /// T is the type carried as drag data; an item whose data context is not a T can neither be
    /// dragged nor be a drop target.
    /// </summary>
    public class DragAndDropListBox<T> :ListBox
        where T:class
    {
        /// <summary>
        /// Position of the last left press on an item, relative to the root element, compared with
        /// each mouse move.
        /// </summary>
        private Point _dragStartPoint;
      
    
        /// <summary>
        /// Walks visual parents upward and returns the nearest one of type P, or null once the top
        /// of the tree is reached.
        /// </summary>
        P FindVisualParent<P>(DependencyObject child) where P : DependencyObject
        {
            // get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            // we've reached the end of the tree
            if (parentObject == null) return null;

            // check if the parent matches the type we're looking for
            P parent = parentObject as P;
            if (parent != null)
                return parent;
            else
                return FindVisualParent<P>(parentObject);
        }
        public DragAndDropListBox()
        {
            this.PreviewMouseMove += ListBox_PreviewMouseMove;
            // Replacing ItemContainerStyle puts the drop flag and both handlers on every generated
            // ListBoxItem; a container style set elsewhere later would replace them.
            Style style = new Style(typeof(ListBoxItem));
            style.Setters.Add(new Setter(ListBoxItem.AllowDropProperty, true));
            style.Setters.Add(new EventSetter(ListBoxItem.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(ListBoxItem_PreviewMouseLeftButtonDown)));
            style.Setters.Add(new EventSetter(ListBoxItem.DropEvent, new DragEventHandler(ListBoxItem_Drop)));
            this.ItemContainerStyle = style;
        }
        /// <summary>
        /// Returns whether the element, or one of up to MaxDepth templated parents, has exactly
        /// type t; derived types do not match.
        /// </summary>
        private bool IsTemplateParentOfListBoxItem(FrameworkElement element, int MaxDepth, Type t)
        {
            if (element == null)
            {
                return false;
            }
            if (element.GetType() == t)
            {
                return true;
            }
            if (MaxDepth == 0)
            {
                return false;
            }
            if (element.TemplatedParent == null)
            {
                return false;
            }

            return IsTemplateParentOfListBoxItem(element.TemplatedParent as FrameworkElement, MaxDepth -= 1, t);
        }
        /// <summary>
        /// Same walk, but returns the element of exact type K, or null. It follows TemplatedParent
        /// rather than visual parents, so it only reaches elements that a template chain produced.
        /// </summary>
        private K GetTemplateParentOfListBoxItem<K>(FrameworkElement element, int MaxDepth) where K : FrameworkElement
        {
            if (element == null)
            {
                return null;
            }
            if (element.GetType() == typeof(K))
            {
                return (K)element;
            }
            if (MaxDepth == 0)
            {
                return null;
            }
            if (element.TemplatedParent == null)
            {
                return null;
            }

            return GetTemplateParentOfListBoxItem<K>(element.TemplatedParent as FrameworkElement, MaxDepth -= 1);
        }
        /// <summary>
        /// Filled by HitTestResultProvider during a single hit test, topmost visual first, and read
        /// by getFirtstItem.
        /// </summary>
        List<HitTestResult> hitTestResult;
        HitTestResultBehavior HitTestResultProvider(HitTestResult result)
        {
            hitTestResult.Add(result);
            // Continue keeps collecting every visual under the point instead of stopping at the
            // first one.
            return HitTestResultBehavior.Continue;
        }

        ListBoxItem getFirtstItem()
        {
           // Only the first hit is mapped: if the topmost visual is not within seven
           // templated-parent levels of a ListBoxItem, the result is null even when lower hits
           // would match.
           return hitTestResult.Select(p => GetTemplateParentOfListBoxItem<ListBoxItem>(p.VisualHit as FrameworkElement, 7)).FirstOrDefault();
        }
        private void ListBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(null);
            Vector diff = _dragStartPoint - mousePos;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // A drag starts only while the left button is held and the pointer has moved past
                // the system minimum on either axis, so a small jitter after a press still counts
                // as a click.
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // Hit-testing uses the position relative to the list box itself, unlike the
                    // root-relative points used for the distance check.
                    Point p = Mouse.GetPosition(sender as IInputElement);
                    hitTestResult = new List<HitTestResult>();
                    VisualTreeHelper.HitTest(sender as Visual, null, new HitTestResultCallback(HitTestResultProvider), new PointHitTestParameters(p));
                    var item = getFirtstItem();
                   
                   if(item!=null && item.DataContext is T)
                   {
                        // DoDragDrop returns only when the drag ends; returning here skips the
                        // unhandled marking below.
                        DragDrop.DoDragDrop(sender as ListBox, item.DataContext, DragDropEffects.Move);
                        return;
                   }
                    e.Handled = false;
                }
            }
        }

        private void ListBoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragStartPoint = e.GetPosition(null);
        }

        private void ListBoxItem_Drop(object sender, DragEventArgs e)
        {
            if (sender is ListBoxItem)
            {
                // The payload is read by type T. If it is missing, source is null, IndexOf gives
                // -1, and Move does nothing.
                T source = e.Data.GetData(typeof(T)) as T;
                T target = ((ListBoxItem)(sender)).DataContext as T;

                if (target == null)
                {
                    return;
                }

                int sourceIndex = this.Items.IndexOf(source);
                int targetIndex = this.Items.IndexOf(target);

                // Indices come from this.Items, but the change is applied to the ItemsSource of
                // the DragAndDropListBox found from the drop target. That source must implement
                // IList<T>, or Move leaves it untouched.
                var dv = CylaLia.ProcessForce.Gantt.UI.Helpers.UIHelpers.FindObject(sender as DependencyObject, typeof(DragAndDropListBox<T>)) as DragAndDropListBox<T>;
                if(dv!=null)
                {

                    IList<T> items = dv.ItemsSource as IList<T>;

                    Move(source, sourceIndex, targetIndex, items);

                    e.Handled = true;

                }
               
            }
        }

        private void Move(T source, int sourceIndex, int targetIndex, IList<T> items)
        {
            if (sourceIndex == -1 || targetIndex == -1)
            {
                return;
            }
            // Moving down: insert after the target, then remove the original, which is still at
            // sourceIndex. E.g. with [A,B,C,D], moving A(0) onto C(2) inserts at 3 to give
            // [A,B,C,A,D], and removing index 0 gives [B,C,A,D].
            if (sourceIndex < targetIndex)
            {
                if (items != null)
                {
                    items.Insert(targetIndex + 1,source);
                    items.RemoveAt(sourceIndex);
                }
            }
            else
            {
                if (items != null)
                {
                    // Moving up or onto itself: inserting at targetIndex shifts the original one
                    // place, so it is removed at sourceIndex+1. E.g. moving D(3) onto B(1) gives
                    // [A,D,B,C,D], then removing 4 gives [A,D,B,C]; equal indices leave the list
                    // unchanged.
                    int removeIndex = sourceIndex + 1;
                    // Holds whenever sourceIndex is below Count, which keeps removeIndex valid
                    // after the insertion.
                    if (items.Count + 1 > removeIndex)
                    {
                        items.Insert(targetIndex,source);
                        items.RemoveAt(removeIndex );
                    }
                }
            }
        }
    
      
        
    }
}
