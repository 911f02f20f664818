/*
 * Handles drags on a TimeLineSlider, with Role deciding what a drag does. DragStarted finds and
 * caches the slider and resets the ghost width; the other handlers use that cached slider, so they
 * rely on DragStarted running first. Ghost moves the ghost window, SelectedFinish and
 * SelectedStart resize it from the right or left edge, and any other role shifts SelectedStartDate
 * by minutes. On completion the ghost is hidden, and its pixels are turned into a start date and
 * duration through MinuteRatio.
 */
using CylaLia.ProcessForce.Gantt.UI.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs
{
    internal class TmeLinePositionThumb : Thumb
    {
        #region Fields
        /// <summary>
        /// Last HorizontalChange seen in the default role. It turns the cumulative change into a
        /// per-step change.
        /// </summary>
        private double lastChange;
        private TimeLineSlider slider;
        /// <summary>
        /// For Ghost, the mouse's distance from the ghost's left edge at press. For SelectedFinish
        /// and SelectedStart, the mouse x at press.
        /// </summary>
        private double ofset;
        private double width;
        private DateTime StartDate = DateTime.MinValue;
        public static readonly DependencyProperty RoleProperty = DependencyProperty.Register(
            "Role", typeof(TimeLineRole), typeof(TmeLinePositionThumb), new PropertyMetadata(TimeLineRole.Position));

        /// <summary>
        /// Ghost's right edge when a SelectedStart drag begins. It stays fixed while the left edge
        /// moves.
        /// </summary>
        private double rightPosition;

        #endregion Fields

        #region Properties

        public TimeLineRole Role
        {
            get => (TimeLineRole)GetValue(RoleProperty);
            set => SetValue(RoleProperty, value);
        }

        #endregion Properties

        #region Methods

        public override void OnApplyTemplate()
        {
            DragCompleted -= TmeLinePositionThumb_DragCompleted;
            DragStarted -= TmeLinePositionThumb_DragStarted;
            DragDelta -= TmeLinePositionThumb_DragDelta;

            base.OnApplyTemplate();

            DragCompleted += TmeLinePositionThumb_DragCompleted;
            DragStarted += TmeLinePositionThumb_DragStarted;
            DragDelta += TmeLinePositionThumb_DragDelta;
        }

        /// <summary>
        /// Pixels become minutes by dividing by MinuteRatio: a ghost width of 120 with MinuteRatio
        /// 2 gives 60 minutes. The default role commits nothing here, since its deltas already
        /// moved the start date.
        /// </summary>
        private void TmeLinePositionThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            slider.GhostVisibility = Visibility.Collapsed;
            if (Role == TimeLineRole.Ghost)
            {
                slider.SelectedStartDate = slider.GhostStartDate;
                return;
            }
            if (Role == TimeLineRole.SelectedFinish)
            {
                decimal width = (decimal)slider.GhostWidth / slider.MinuteRatio;
                slider.SelectedDuration = TimeSpan.FromMinutes((double)width);
                return;
            }
            if (Role == TimeLineRole.SelectedStart)
            {
                slider.SelectedStartDate = slider.GhostStartDate;
                decimal width = (decimal)slider.GhostWidth / slider.MinuteRatio;
                slider.SelectedDuration = TimeSpan.FromMinutes((double)width);
                return;
            }
        }

        private void updateGhost(TimeLineSlider slider)
        {
            slider.GhostWidth = slider.SelectedPanel.ActualWidth;
        }

        private void TmeLinePositionThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            slider = this.FindObject(typeof(TimeLineSlider)) as TimeLineSlider;
            updateGhost(slider);
            if (Role == TimeLineRole.Ghost)
            {
                Point pos = Mouse.GetPosition(slider);
                ofset = pos.X - slider.GhostLeft;
            }
            else if (Role == TimeLineRole.SelectedFinish)
            {
                Point pos = Mouse.GetPosition(slider);
                ofset = pos.X;
                width = slider.GhostWidth;
                slider.GhostVisibility = Visibility.Visible;
            }
            else if (Role == TimeLineRole.SelectedStart)
            {
                var pos = Mouse.GetPosition(slider);
                rightPosition = slider.GhostLeft + slider.GhostWidth;
                ofset = pos.X;
                slider.GhostVisibility = Visibility.Visible;
            }
            else
            {
                StartDate = slider.SelectedStartDate;
                lastChange = 0;
            }
        }

        private void TmeLinePositionThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (Role == TimeLineRole.Ghost)
            {
                var pos = Mouse.GetPosition(slider);
                // Left is clamped to 0 and to ActualWidth minus GhostWidth. With the mouse at 250,
                // ofset 30, ghost width 100 and slider width 300, left would be 220 but becomes
                // 200.
                double left = pos.X - ofset <= 0 ? 0 : pos.X - ofset;
                if (left + slider.GhostWidth > slider.ActualWidth)
                {
                    left = slider.ActualWidth - slider.GhostWidth;
                }
                slider.GhostLeft = left;
                slider.SelectedStartDate = slider.GhostStartDate;
            }
            else if (Role == TimeLineRole.SelectedFinish)
            {
                var pos = Mouse.GetPosition(slider);
                double realxpos = pos.X;
                if (pos.X > slider.ActualWidth)
                {
                    realxpos = slider.ActualWidth;
                }
                if (pos.X <= 0)
                {
                    realxpos = 0;
                }
                // A press at 400 with width 100, then the mouse at 350, gives hchange 50 and width
                // 50. The width never drops below 0.
                double hchange = ofset - realxpos;
                double mnewWidth = width - hchange;
                if (mnewWidth <= 0)
                {
                    mnewWidth = 0;
                }
                slider.GhostWidth = mnewWidth;
            }
            else if (Role == TimeLineRole.SelectedStart)
            {
                var pos = Mouse.GetPosition(slider);
                double realxpos = pos.X;
                if (pos.X > slider.ActualWidth)
                {
                    realxpos = slider.ActualWidth;
                }
                if (pos.X <= 0)
                {
                    realxpos = 0;
                }
                // The width is the distance from the fixed right edge to the clamped mouse. A
                // right edge at 300 and the mouse at 220 give width 80 and left 220; a mouse past
                // 300 gives width 0.
                double hchange = rightPosition - realxpos;
                if (hchange <= 0)
                {
                    hchange = 0;
                }
                var newpos = rightPosition - hchange;
                slider.GhostWidth = hchange;
                slider.GhostLeft = newpos;
            }
            else
            {
                // Cumulative changes of 10 then 25 give steps of 10 and 15. With MinuteRatio 2,
                // the second step adds 7.5 minutes.
                double change = e.HorizontalChange - lastChange;
                lastChange = e.HorizontalChange;
                decimal newWidth = (decimal)change / slider.MinuteRatio;
                slider.SelectedStartDate = slider.SelectedStartDate.AddMinutes((double)newWidth);
            }
        }

        #endregion Methods
    }
}
