/*
 * Lays its children out by their bounds and scrolls over them. MeasureOverride finds the extent
 * covered by all children and takes the viewport from the available size. Both offset setters
 * clamp to the range that extent and viewport leave open. ArrangeOverride then shifts every child
 * back by the offset. Each line, page, wheel and MakeVisible call of IScrollInfo goes through the
 * two setters, so all scrolling keeps the same bounds and redraw.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Virtualizing
{
    /// <summary>
    /// A scrollable panel of virtual children: each child element whose data context is a virtual
    /// child is placed at that child's bounds, others at the top left with their own size; the
    /// panel scrolls over the extent they cover.
    /// </summary>
    public class VirtualizingBasePanel : Panel, IScrollInfo
    {
        private Size _extent;
        private Size _viewport;
        private Point _offset;

        public bool CanVerticallyScroll { get; set; }
        public bool CanHorizontallyScroll { get; set; }
        public double ExtentWidth { get { return _extent.Width; } }
        public double ExtentHeight { get { return _extent.Height; } }
        public double ViewportWidth { get { return _viewport.Width; } }
        public double ViewportHeight { get { return _viewport.Height; } }
        public double HorizontalOffset { get { return _offset.X; } }
        public double VerticalOffset { get { return _offset.Y; } }
        public ScrollViewer ScrollOwner { get; set; }

        /// <summary>
        /// Place reads DesiredSize for plain children, so it is only meaningful after that child
        /// has been measured.
        /// </summary>
        private static Rect Place(UIElement child)
        {
            var virtualChild = (child as FrameworkElement)?.DataContext as IVirtualChild;
            return virtualChild != null ? virtualChild.Bounds : new Rect(new Point(), child.DesiredSize);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var extent = new Size();
            foreach (UIElement child in InternalChildren)
            {
                // Measuring with infinite room lets each child report its natural size, which
                // Place uses for children that are not virtual.
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                var rect = Place(child);
                // The extent is the furthest right and bottom edge of any child. A child at
                // 100..450 and one at 0..300 give width 450, because it starts at the origin, not
                // at the leftmost child.
                extent.Width = Math.Max(extent.Width, rect.Right);
                extent.Height = Math.Max(extent.Height, rect.Bottom);
            }
            _extent = extent;
            // With infinite available room the viewport equals the extent, so nothing scrolls in
            // that direction.
            _viewport = new Size(double.IsInfinity(availableSize.Width) ? extent.Width : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? extent.Height : availableSize.Height);
            // Re-clamping after the extent changes keeps an old offset from pointing past a
            // shrunken extent.
            SetHorizontalOffset(_offset.X);
            SetVerticalOffset(_offset.Y);
            ScrollOwner?.InvalidateScrollInfo();
            return _viewport;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                var rect = Place(child);
                // Children are drawn relative to the scrolled view: a child at x 500 with offset
                // 200 lands at x 300.
                rect.Offset(-_offset.X, -_offset.Y);
                child.Arrange(rect);
            }
            return finalSize;
        }

        public void SetHorizontalOffset(double offset)
        {
            // Valid offsets are 0 to extent minus viewport. With extent 1000 and viewport 400, 700
            // becomes 600. With extent 300 and viewport 400 the upper bound is -100, so the result
            // is 0.
            offset = Math.Max(0, Math.Min(offset, _extent.Width - _viewport.Width));
            // Returning on an unchanged value avoids an arrange pass and a scroll bar refresh.
            if (offset == _offset.X)
                return;
            _offset.X = offset;
            InvalidateArrange();
            ScrollOwner?.InvalidateScrollInfo();
        }

        public void SetVerticalOffset(double offset)
        {
            offset = Math.Max(0, Math.Min(offset, _extent.Height - _viewport.Height));
            if (offset == _offset.Y)
                return;
            _offset.Y = offset;
            InvalidateArrange();
            ScrollOwner?.InvalidateScrollInfo();
        }

        /// <summary>
        /// One line step is 16 units, a page is one viewport, and a wheel notch is three lines, 48
        /// units.
        /// </summary>
        private const double Line = 16;

        public void LineUp() { SetVerticalOffset(VerticalOffset - Line); }
        public void LineDown() { SetVerticalOffset(VerticalOffset + Line); }
        public void LineLeft() { SetHorizontalOffset(HorizontalOffset - Line); }
        public void LineRight() { SetHorizontalOffset(HorizontalOffset + Line); }
        public void PageUp() { SetVerticalOffset(VerticalOffset - ViewportHeight); }
        public void PageDown() { SetVerticalOffset(VerticalOffset + ViewportHeight); }
        public void PageLeft() { SetHorizontalOffset(HorizontalOffset - ViewportWidth); }
        public void PageRight() { SetHorizontalOffset(HorizontalOffset + ViewportWidth); }
        public void MouseWheelUp() { SetVerticalOffset(VerticalOffset - 3 * Line); }
        public void MouseWheelDown() { SetVerticalOffset(VerticalOffset + 3 * Line); }
        public void MouseWheelLeft() { SetHorizontalOffset(HorizontalOffset - 3 * Line); }
        public void MouseWheelRight() { SetHorizontalOffset(HorizontalOffset + 3 * Line); }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            var element = visual as UIElement;
            // Elements that are not this panel's own children are left alone and their rectangle
            // is returned as given.
            if (element == null || !InternalChildren.Contains(element))
                return rectangle;
            var rect = Place(element);
            // A child lying even partly outside the view scrolls it so its left edge starts the
            // view. A child at 450..500 with viewport 400 at offset 0 sets the offset to 450,
            // clamped by the extent.
            if (rect.Left < HorizontalOffset || rect.Right > HorizontalOffset + ViewportWidth)
                SetHorizontalOffset(rect.Left);
            if (rect.Top < VerticalOffset || rect.Bottom > VerticalOffset + ViewportHeight)
                SetVerticalOffset(rect.Top);
            return rectangle;
        }
    }
}
