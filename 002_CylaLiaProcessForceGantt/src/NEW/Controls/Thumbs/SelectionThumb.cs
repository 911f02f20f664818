/*
 * Draws a horizontal band while the user drags across a resource row, and selects the tasks whose
 * start or finish falls inside it. On drag start the band appears at the press point, and tasks
 * already held by the ExtendedResource returned by FindObject are deselected and removed. Each
 * drag delta rebuilds the band from the anchor stored at start, turns its two pixel edges into
 * times through GetDateTime, and rebuilds the selection from the assignments of the Resource in
 * DataContext. Drag completion only hides the band, so the selection remains. Exceptions in the
 * handlers are logged, not rethrown.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using CylaLia.ProcessForce.Gantt.ui.Helpers;
using CylaLia.ProcessForce.Gantt.UI.Helpers;
using DlhSoft.Windows.Controls;
using DlhSoft.Windows.Data;
using Thickness = System.Windows.Thickness;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs
{
    using global::CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;

    class SelectionThumb : Thumb
    {
        #region Fields
        /// <summary>
        /// X offset where the drag began. It stays fixed as the band's anchor edge while the other
        /// edge follows the mouse.
        /// </summary>
        private double originalleft;

        /// <summary>
        /// Band look and geometry are dependency properties so they can be bound or styled. The
        /// drag handlers set the margin, visibility, width and height, and the band starts
        /// collapsed.
        /// </summary>
        public static readonly DependencyProperty SelectionFillProperty = DependencyProperty.Register(
             "SelectionFill", typeof(Brush), typeof(SelectionThumb), new PropertyMetadata(Brushes.LightBlue));

        public static readonly DependencyProperty SelectionBorderProperty = DependencyProperty.Register(
            "SelectionBorder", typeof(Brush), typeof(SelectionThumb), new PropertyMetadata(Brushes.DarkBlue));

        public static readonly DependencyProperty SelectionMarginProperty = DependencyProperty.Register(
            "SelectionMargin", typeof(Thickness), typeof(SelectionThumb), new PropertyMetadata(new Thickness(0)));

        public static readonly DependencyProperty SelectionLeftProperty = DependencyProperty.Register(
            "SelectionLeft", typeof(double), typeof(SelectionThumb), new PropertyMetadata((double)0));

        public static readonly DependencyProperty SelectionTopProperty = DependencyProperty.Register(
            "SelectionTop", typeof(double), typeof(SelectionThumb), new PropertyMetadata((double)0));

        public static readonly DependencyProperty SelectionVisibilityProperty = DependencyProperty.Register(
            "SelectionVisibility", typeof(Visibility), typeof(SelectionThumb), new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty SelectionWidthProperty = DependencyProperty.Register(
            "SelectionWidth", typeof(double), typeof(SelectionThumb), new PropertyMetadata((double)0));

        public static readonly DependencyProperty SelectionHeightProperty = DependencyProperty.Register(
            "SelectionHeight", typeof(double), typeof(SelectionThumb), new PropertyMetadata((double)0));

        public Brush SelectionFill
        {
            get => (Brush)GetValue(SelectionFillProperty);
            set => SetValue(SelectionFillProperty, value);
        }

        public Brush SelectionBorder
        {
            get => (Brush)GetValue(SelectionBorderProperty);
            set => SetValue(SelectionBorderProperty, value);
        }

        public Thickness SelectionMargin
        {
            get => (Thickness)GetValue(SelectionMarginProperty);
            set => SetValue(SelectionMarginProperty, value);
        }

        public double SelectionLeft
        {
            get => (double)GetValue(SelectionLeftProperty);
            set => SetValue(SelectionLeftProperty, value);
        }

        public double SelectionTop
        {
            get => (double)GetValue(SelectionTopProperty);
            set => SetValue(SelectionTopProperty, value);
        }

        public Visibility SelectionVisibility
        {
            get => (Visibility)GetValue(SelectionVisibilityProperty);
            set => SetValue(SelectionVisibilityProperty, value);
        }

        public double SelectionWidth
        {
            get => (double)GetValue(SelectionWidthProperty);
            set => SetValue(SelectionWidthProperty, value);
        }

        public double SelectionHeight
        {
            get => (double)GetValue(SelectionHeightProperty);
            set => SetValue(SelectionHeightProperty, value);
        }

        #endregion Fields

        #region Methods

        /// <summary>
        /// Handlers are removed before being added so a template applied more than once does not
        /// leave each handler subscribed twice.
        /// </summary>
        public override void OnApplyTemplate()
        {
            DragCompleted -= SelectionThumb_DragCompleted;
            DragStarted -= SelectionThumb_DragStarted;
            DragDelta -= SelectionThumb_DragDelta;

            base.OnApplyTemplate();

            DragCompleted += SelectionThumb_DragCompleted;
            DragStarted += SelectionThumb_DragStarted;
            DragDelta += SelectionThumb_DragDelta;
        }

        /// <summary>
        /// HorizontalChange is treated as the total distance from the drag start, so the band is
        /// rebuilt from originalleft each time rather than adjusted step by step.
        /// </summary>
        private void SelectionThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                // A leftward drag moves the left edge and keeps the width positive. With
                // originalleft 100, a change of -30 gives left 70 and width 30, and a change of
                // +40 gives left 100 and width 40.
                if (e.HorizontalChange < 0)
                {
                    // The top margin of -1 pairs with the height of Height + 2 set at drag start,
                    // so the band overhangs the row by one pixel above and below.
                    SelectionMargin = new Thickness(this.originalleft + e.HorizontalChange, -1, 0, 0);
                    SelectionWidth = Math.Abs(e.HorizontalChange);
                }
                else
                {
                    SelectionMargin = new Thickness(this.originalleft, -1, 0, 0);
                    SelectionWidth = e.HorizontalChange;
                }

                // The selection is cleared on every delta so that narrowing the band drops tasks
                // it no longer covers.
                var resource = (ExtendedResource)this.FindObject(typeof(ExtendedResource));
                foreach (var task in resource.SelectedTasks)
                {
                    ((task.Item as IPFTaskItem)).IsSelected = false;
                }

                resource.SelectedTasks.Clear();

                DateTime start = resource.GetDateTime(this.SelectionMargin.Left);
                DateTime end = resource.GetDateTime(this.SelectionMargin.Left + this.SelectionWidth);

                Resource resorce = (Resource)this.DataContext;
                // A task matches if its start or its finish lies in the inclusive range. A task
                // that starts before the band and finishes after it matches neither test.
                resource.SelectedTasks.AddRange(resorce.Assignments.Where(p => Between(p.ParentTask.Start, start, end) || Between(p.ParentTask.Finish, start, end)).Select(k => k.ParentTask));

                // IsSelected is set on each task's Item through IPFTaskItem, mirroring the reset
                // done before the range query.
                foreach (var task in resource.SelectedTasks)
                {
                    ((task.Item as IPFTaskItem)).IsSelected = true;
                }
            }
            catch (Exception ex)
            {
                CylaLia.ProcessForce.Gantt.ui.Helpers.ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
            }
        }

        /// <summary>
        /// Inclusive at both ends: for a 09:00–10:00 range, both 09:00 and 10:00 count.
        /// </summary>
        public bool Between(DateTime current, DateTime startTime, DateTime endTime)
        {
            return startTime <= current && current <= endTime;
        }

        private void SelectionThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            try
            {
                this.SelectionVisibility = Visibility.Visible;
                // The band starts with zero width at the pressed x, which is also stored as the
                // anchor that DragDelta measures from.
                this.SelectionMargin = new Thickness(e.HorizontalOffset, -1, 0, 0);
                this.originalleft = e.HorizontalOffset;
                this.SelectionHeight = this.Height + 2;
                this.SelectionWidth = 0;
                // Tasks selected by an earlier drag are deselected here, so a press without
                // movement leaves nothing selected.
                var resource = (ExtendedResource)this.FindObject(typeof(ExtendedResource));
                foreach (var task in resource.SelectedTasks)
                {
                    ((task.Item as IPFTaskItem)).IsSelected = false;
                }

                resource.SelectedTasks.Clear();
            }
            catch (Exception ex)
            {
                CylaLia.ProcessForce.Gantt.ui.Helpers.ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
            }
        }

        private void SelectionThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {
                // The selected tasks are left as the last delta set them.
                this.SelectionVisibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                CylaLia.ProcessForce.Gantt.ui.Helpers.ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
            }
        }

        #endregion Methods
    }
}
