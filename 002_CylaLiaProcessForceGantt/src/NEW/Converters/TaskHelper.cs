/*
 * Static geometry helpers for drawing task bars. They map dates to horizontal positions on a time
 * band collection and fit a bar's height and vertical margin into a row height. They also pick a
 * value by task type, where children make a Summary before a milestone flag is checked.
 * GetComputedBarTop and GetComputedBarHeight run CoercePositioning on their own copies of height
 * and margin, so the caller's values are never changed.
 */
using System;
using System.Linq;
using System.Windows;
using DlhSoft.Windows.Controls;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{

    class TaskHelper
    {
        public static double GetDateDifferenceWidth(TimeIntervalBandCollection workTimeline, DateTime start, DateTime finish, bool workingTimeOnly)
        {
            // Both ends use the same workingTimeOnly flag, so they are measured on one scale; a
            // finish earlier than start gives a negative width.
            double startX = workTimeline.GetPosition(start, workingTimeOnly);
            double finishX = workTimeline.GetPosition(finish, workingTimeOnly);
            return finishX - startX;
        }

        public static double GetDatePosition(TimeIntervalBandCollection workTimeline, DateTime dateTime, bool workingTimeOnly)
        {
            var potition = workTimeline.GetPosition(dateTime, workingTimeOnly);
            return (potition);
        }

        /// <summary>
        /// The three checks run in order and each sees the previous result. Stretch first fills the
        /// row minus both margins. An oversized bar is then shrunk, and if the margins alone still
        /// overflow, the margin is reset to centre the bar. For example, row 20, margin 12 and bar
        /// 10: 34 &gt; 20 sets the bar to max(20 - 24, 0) = 0, then 24 &gt; 20 sets the margin to
        /// (20 - 0) / 2 = 10.
        /// </summary>
        public static void CoercePositioning(double itemHeight, ref double barHeight, ref double barVerticalMargin, VerticalAlignment barVerticalAlignment)
        {
            // Coerce positioning.
            if (barVerticalAlignment == VerticalAlignment.Stretch)
                barHeight = Math.Max(itemHeight - (barVerticalMargin + barVerticalMargin), 0);
            if (barVerticalMargin + barHeight + barVerticalMargin > itemHeight)
                barHeight = Math.Max(itemHeight - (barVerticalMargin + barVerticalMargin), 0);
            if (barHeight + barVerticalMargin + barVerticalMargin > itemHeight)
                barVerticalMargin = Math.Max((itemHeight - barHeight) / 2, 0);
        }

        public static ITaskType GetTaskType(bool hasChildren, bool isMilestone)
        {
            // Children take precedence, so a milestone with children is typed Summary.
            if (hasChildren) return ITaskType.Summary;
            if (isMilestone) return ITaskType.Milestone;
            return ITaskType.Standard;
        }

        public static double GetComputedBarTop(double itemHeight, double barHeight, double barVerticalMargin, VerticalAlignment barVerticalAlignment)
        {
            CoercePositioning(itemHeight, ref barHeight, ref barVerticalMargin, barVerticalAlignment);
            double barTop;
            switch (barVerticalAlignment)
            {
                // Center ignores the margin; for example, row 24 and bar 10 give a top of 7.
                case VerticalAlignment.Center: barTop = itemHeight / 2 - barHeight / 2; break;
                // Bottom keeps the margin under the bar; for example, row 24, bar 10 and margin 3
                // give a top of 11.
                case VerticalAlignment.Bottom: barTop = itemHeight - (barHeight + barVerticalMargin); break;
                // Top, Stretch and any other alignment start the bar at the coerced margin.
                default: barTop = barVerticalMargin; break;
            }
            // The top is clamped so a bar never starts above its row.
            return Math.Max(barTop, 0);
        }

        public static double GetComputedBarHeight(double itemHeight, double barHeight, double barVerticalMargin, VerticalAlignment barVerticalAlignment)
        {
            CoercePositioning(itemHeight, ref barHeight, ref barVerticalMargin, barVerticalAlignment);
            return barHeight;
        }

        /// <summary>
        /// The three positioning values are passed in standard, summary, milestone order and routed
        /// through GetTaskType and GetTaskValue.
        /// </summary>
        public static TaskExtraElementsPositioning GetTaskExtraElementsPositioning(bool hasChildren, bool isMilestone, TaskExtraElementsPositioning standardTaskExtraElementsPositioning, TaskExtraElementsPositioning summaryTaskExtraElementsPositioning, TaskExtraElementsPositioning milestoneTaskExtraElementsPositioning)
        {
            var taskType = GetTaskType(hasChildren, isMilestone);
            return GetTaskValue(taskType, standardTaskExtraElementsPositioning, summaryTaskExtraElementsPositioning, milestoneTaskExtraElementsPositioning);
        }
        public static T GetTaskValue<T>(ITaskType taskType, T standardValue, T summaryValue, T milestoneValue)
        {
            switch (taskType)
            {
                case ITaskType.Standard:
                    return standardValue;
                case ITaskType.Milestone:
                    return milestoneValue;
                case ITaskType.Summary:
                    return summaryValue;
                // An ITaskType value outside the three listed falls back to the standard value.
                default: return standardValue;
            }
        }
    }
}
