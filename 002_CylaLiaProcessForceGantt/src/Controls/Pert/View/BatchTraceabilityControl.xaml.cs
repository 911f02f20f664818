/*
 * Zoomable view that keeps one content point fixed while the scale changes. A slider drives a
 * ScaleTransform and records the viewport center in grid coordinates. A mouse-wheel turn over the
 * scroll viewer first records the mouse position in grid coordinates, then moves the slider by
 * 0.25. When the scroll viewer's extent changes, the scroll handler measures how far the recorded
 * point has moved and shifts the offsets to put it back.
 */
namespace CylaLia.ProcessForce.Gantt.Controls.Pert.View
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class BatchTraceabilityControl : UserControl
    {
        /// <summary>
        /// Grid-space anchor points captured around a zoom. The mouse point takes priority and is
        /// cleared once used; the center point stays set.
        /// </summary>
        private Point? lastCenterPositionOnTarget;
        private Point? lastMousePositionOnTarget;

        public BatchTraceabilityControl()
        {
            this.InitializeComponent();

            // Handlers are wired after InitializeComponent because the named elements
            // scrollViewer, slider, scaleTransform and grid are created there.
            scrollViewer.ScrollChanged += this.OnScrollViewerScrollChanged;
            scrollViewer.PreviewMouseWheel += this.OnPreviewMouseWheel;
            this.slider.ValueChanged += this.OnSliderValueChanged;
        }

        private void OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.scaleTransform.ScaleX = e.NewValue;
            this.scaleTransform.ScaleY = e.NewValue;

            var centerOfViewport = new Point(this.scrollViewer.ViewportWidth / 2, this.scrollViewer.ViewportHeight / 2);
            this.lastCenterPositionOnTarget = this.scrollViewer.TranslatePoint(centerOfViewport, this.grid);
        }

        /// <summary>
        /// A delta of +120 raises the scale from 1.0 to 1.25, and -120 lowers it to 0.75, within
        /// the slider's range. A delta of 0 changes nothing but still records the position. Marking
        /// the event handled stops the scroll viewer from also scrolling on the wheel.
        /// </summary>
        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            this.lastMousePositionOnTarget = Mouse.GetPosition(this.grid);

            if (e.Delta > 0)
            {
                this.slider.Value += 0.25;
            }

            if (e.Delta < 0)
            {
                this.slider.Value -= 0.25;
            }

            e.Handled = true;
        }

        private void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only extent changes, which follow a zoom, are corrected; plain scrolling passes
            // through untouched.
            if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0)
            {
                Point? fixedTargetCenterPositionOnTarget = null;
                Point? fixedCenterPositionOnTarget = null;

                // With no pending wheel position, this falls back to the viewport center recorded
                // by the slider. If neither point exists, nothing moves.
                if (this.lastMousePositionOnTarget==null || !this.lastMousePositionOnTarget.HasValue)
                {
                    if (this.lastCenterPositionOnTarget!=null && this.lastCenterPositionOnTarget.HasValue)
                    {
                        var centerOfViewport = new Point(this.scrollViewer.ViewportWidth / 2, this.scrollViewer.ViewportHeight / 2);
                        Point centerOfTargetNow = this.scrollViewer.TranslatePoint(centerOfViewport, this.grid);

                        fixedTargetCenterPositionOnTarget = this.lastCenterPositionOnTarget;
                        fixedCenterPositionOnTarget = centerOfTargetNow;
                    }
                }
                else
                {
                    // Update scroll position to keep depended the last mouse position
                    fixedTargetCenterPositionOnTarget = this.lastMousePositionOnTarget;
                    fixedCenterPositionOnTarget = Mouse.GetPosition(this.grid);

                    // Cleared so that later slider-only zooms fall back to the viewport center.
                    this.lastMousePositionOnTarget = null;
                }

                if (fixedTargetCenterPositionOnTarget.HasValue)
                {
                    // The drift of the anchor in grid units: if it was recorded at x 100 and now
                    // lies at 120, the drift is 20.
                    var relationX = (fixedCenterPositionOnTarget.Value.X - fixedTargetCenterPositionOnTarget.Value.X);
                    var relationY = (fixedCenterPositionOnTarget.Value.Y - fixedTargetCenterPositionOnTarget.Value.Y);

                    // Converts grid units to extent units. An extent of 2000 over a grid width of
                    // 1000 gives 2, so a drift of 20 pulls the horizontal offset back by 40.
                    var rateX = e.ExtentWidth / this.grid.Width;
                    var rateY = e.ExtentHeight / this.grid.Height;

                    var deltaOfHorizontalScrollToOffsetPosition = this.scrollViewer.HorizontalOffset - (relationX * rateX);
                    var deltaOfVerticalScrollToOffsetPosition = this.scrollViewer.VerticalOffset - (relationY * rateY);

                    // An unset grid Width or Height is NaN, which makes these offsets NaN, so no
                    // scrolling happens.
                    if (double.IsNaN(deltaOfHorizontalScrollToOffsetPosition) || double.IsNaN(deltaOfVerticalScrollToOffsetPosition))
                    {
                        return;
                    }

                    this.scrollViewer.ScrollToHorizontalOffset(deltaOfHorizontalScrollToOffsetPosition);
                    this.scrollViewer.ScrollToVerticalOffset(deltaOfVerticalScrollToOffsetPosition);
                }
            }
        }
    }
}
