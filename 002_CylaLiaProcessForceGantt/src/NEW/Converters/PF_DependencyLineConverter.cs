/*
 * Computes the points of a dependency line between a predecessor task bar and a dependent task bar
 * on the Gantt timeline. Convert reads thirty bound values: the task, dependency type, time bands,
 * both bars' times and layout values, positioning data, flags, the expanded state and the
 * ExtendedGantt. It maps times to x with TaskHelper and derives each bar's top, height and middle.
 * It then picks an exit point on the predecessor and an entry point on the dependent, and adds a
 * horizontal stub and one or two bends between them.
 */
using CylaLia.ProcessForce.Gantt.NEW.Controls;
using DlhSoft.Windows.Controls;
using DlhSoft.Windows.Data;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    class PF_DependencyLineConverter : IMultiValueConverter
    {
        /// <summary>
        /// A dependency type value outside the four named cases. It gets the finish-based source
        /// point, the default target point and a rightward stub. It skips the routing block, so its
        /// line is source, stub end, target.
        /// </summary>
        private const DependencyType UnroutedDependencyType = (DependencyType)4;

        // Summary:
        //     Converts source values to a value for the binding target. The data binding
        //     engine calls this method when it propagates the values from source bindings
        //     to the binding target.
        //
        // Parameters:
        //   values:
        //     The array of values that the source bindings in the System.Windows.Data.MultiBinding
        //     produces. The value System.Windows.DependencyProperty.UnsetValue indicates
        //     that the source binding has no value to provide for conversion.
        //
        //   targetType:
        //     The type of the binding target property.
        //
        //   parameter:
        //     The converter parameter to use.
        //
        //   culture:
        //     The culture to use in the converter.
        //
        // Returns:
        //     A converted value.If the method returns null, the valid null value is used.A
        //     return value of System.Windows.Data.Binding.DoNothing indicates that the binding
        //     does not transfer the value or use the System.Windows.Data.Binding.FallbackValue
        //     or the System.Windows.Data.BindingBase.TargetNullValue value.
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns null before any cast when the helper rejects the value array. Past this
            // point a value of another type makes a cast throw, because nothing is caught here.
            if (!ConverterHelper.AreValuesSet(values)) return null;

            var taskValue = (Task)values[0];
            if (taskValue == null) return null;

            // Prepare the points of the line based on task positions and dependency type
            var dependencyType = (DependencyType)values[1];
            var timeIntervalBandCollection = (TimeIntervalBandCollection)values[2];
            if (timeIntervalBandCollection == null) return null;
            // values[0] is read again as the predecessor entity and values[27] as the dependent
            // one; both are used only when the view is collapsed.
            var predecessor = (Entity)values[0];
            var taskTest = (Entity)values[27];
            var expanded = (bool)values[28];
            var extendedGantt = (ExtendedGantt)values[29];
            
            var startTimePredecessor = (DateTime)values[3];
            var finishTimePredecessor = (DateTime)values[4];
            var topPredecessor = (double)values[5];
            var heightPredecessor = (double)values[6];
            var marginPredecessor = (double)values[7];
            var verticalContentAlignmentPredecessor = (double)values[8];
            var barAlignmentPredecessor = (VerticalAlignment)values[9];
            var startTimeDependent = (DateTime)values[10];
            var finishTimeDependent = (DateTime)values[11];
            var topDependent = (double)values[12];
            var heightDependent = (double)values[13];
            var marginDependent = (double)values[14];
            var verticalContentAlignmentDependent = (double)values[15];
            var barAlignmentDependent = (VerticalAlignment)values[16];


            // When not expanded, the bound tops are replaced by positions TaksTopConverter
            // computes from the entities and the ExtendedGantt.
            if (!expanded)
            {
                topPredecessor = TaksTopConverter.GetTopPosition(predecessor, extendedGantt);
                topDependent = TaksTopConverter.GetTopPosition(taskTest, extendedGantt);
            }

            var positioningPredecessor = (TaskExtraElementsPositioning)values[17];
            var positionFromStart = (TaskExtraElementsPositioning)values[18];
            var positionFromFinish = (TaskExtraElementsPositioning)values[19];
            var positioningDependent = (TaskExtraElementsPositioning)values[20];
            var positionToStart = (TaskExtraElementsPositioning)values[21];
            var positionToFinish = (TaskExtraElementsPositioning)values[22];
            var hasPredecessors = (bool)values[23];
            var inBaseline = (bool)values[24];
            var hasDependents = (bool)values[25];
            var someBaselineLate = (bool)values[26];
            // Stub scale, read from the converter parameter with the invariant culture, or 0.45
            // when absent; a non-numeric parameter throws. With a 20 px predecessor bar the stub
            // is 9 and its half 4.5.
            var distanceFromTask_scaler = parameter != null ? System.Convert.ToDouble(parameter,CultureInfo.InvariantCulture) : 0.45;

            // X1 and X2 are the predecessor's start and finish x. The Y1 and Y2 below are the
            // dependent's start and finish x, not vertical values.
            var X1 = TaskHelper.GetDatePosition(timeIntervalBandCollection, startTimePredecessor, false);
            var X2 = TaskHelper.GetDatePosition(timeIntervalBandCollection, finishTimePredecessor, false);
            // Top edge of the predecessor bar: the row top plus the bar offset TaskHelper computes
            // from height, margin and alignment.
            var X1TopLeft = topPredecessor + TaskHelper.GetComputedBarTop(heightPredecessor,
                marginPredecessor,
                verticalContentAlignmentPredecessor,
                barAlignmentPredecessor);


            var X1Height = TaskHelper.GetComputedBarHeight(heightPredecessor,
                marginPredecessor,
                verticalContentAlignmentPredecessor,
                barAlignmentPredecessor);
            //Polowa wysokosci taska
            double X1RowculcHalfHeigth = X1Height / 2;

            var Y1 = TaskHelper.GetDatePosition(timeIntervalBandCollection, startTimeDependent, false);
            var Y2 = TaskHelper.GetDatePosition(timeIntervalBandCollection, finishTimeDependent, false);
            // Dependent bar width. Half of it caps every horizontal offset below, including the
            // predecessor's exit offset.
            var Y1Width = Y2 - Y1;
            var Y1TopLeft = topDependent + TaskHelper.GetComputedBarTop(heightDependent,
                marginDependent,
                verticalContentAlignmentDependent,
                barAlignmentDependent);


            var Y1Height = TaskHelper.GetComputedBarHeight(heightDependent,
                marginDependent,
                verticalContentAlignmentDependent,
                barAlignmentDependent);
            //Polowa wysokosci taska
            double Y1RowculcHalfHeigth = Y1Height / 2;


            // Predecessor bar bottom edge and vertical middle.
            var rowYBottom = X1TopLeft + X1Height;
            var rowXCenter = X1TopLeft + X1RowculcHalfHeigth;

            // Dependent bar vertical middle; rowCenter is the dependent's bottom edge.
            var rowYNizszy = Y1TopLeft + Y1RowculcHalfHeigth;
            var rowCenter = Y1TopLeft + Y1Height;

            // Build extra elements positioning
            TaskExtraElementsPositioning positioning
                = TaskHelper.GetTaskExtraElementsPositioning(hasPredecessors, inBaseline, positioningPredecessor
                    ,positionFromStart,positionFromFinish);
            if (positioning == null) return null;
            TaskExtraElementsPositioning otherPositioning = TaskHelper.GetTaskExtraElementsPositioning(
                hasDependents, someBaselineLate, positioningDependent, positionToStart, positionToFinish);
            if (otherPositioning == null) return null;

            // Build the dependency lines
            var distanceFromTask = distanceFromTask_scaler * X1Height;
            var distanceFromTaskHelf = distanceFromTask_scaler * X1Height / 2;

            Point sourcePoint;
            // Start-based types leave near the predecessor's start. x moves right from X1 by
            // FromStartDependencyLinePosition.X times half the bar height, capped at half the
            // dependent width, and y moves from the bar middle by its Y times that half height.
            // Example: half height 10 and X 0.5 give 5, but a 6 px dependent caps it at 3.
            if (dependencyType == DependencyType.StartToStart || dependencyType == DependencyType.StartToFinish)
            {
                var X1RightOffset1 = positioning.FromStartDependencyLinePosition.X * (X1RowculcHalfHeigth);
                if (X1RightOffset1 > Y1Width / 2)
                    X1RightOffset1 = Y1Width / 2;
                var X1RightOffset2 = positioning.FromStartDependencyLinePosition.Y * X1RowculcHalfHeigth;
                sourcePoint = new Point(X1 + X1RightOffset1, rowXCenter + X1RightOffset2);
            }
            else
            {
                // Finish-based and other types leave near the finish, moving left from X2 by the
                // same rule with FromFinishDependencyLinePosition.
                var Y1RightOffset1 = positioning.FromFinishDependencyLinePosition.X * (X1RowculcHalfHeigth);
                if (Y1RightOffset1 > Y1Width / 2)
                    Y1RightOffset1 = Y1Width / 2;
                var Y1RightOffset2 = positioning.FromFinishDependencyLinePosition.Y * X1RowculcHalfHeigth;
                sourcePoint = new Point(X2 - Y1RightOffset1, rowXCenter + Y1RightOffset2);
            }

            Point targetPoint;
            switch (dependencyType)
            {
                // Start-to-start enters near the dependent's start: the x factor comes from the
                // middle position, the y factor from the top position, applied around the
                // dependent's middle.
                case DependencyType.StartToStart:
                    var leftOffsetFromStart = otherPositioning.ToStartMiddleDependencyLinePosition.X * Y1RowculcHalfHeigth;
                    if (leftOffsetFromStart > Y1Width / 2)
                        leftOffsetFromStart = Y1Width / 2;
                    var topOffsetFromStart = otherPositioning.ToStartTopDependencyLinePosition.Y * Y1RowculcHalfHeigth;
                    targetPoint = new Point(Y1 + leftOffsetFromStart, rowYNizszy + topOffsetFromStart);
                    break;

                // Finish-to-finish mirrors this from the dependent's finish, moving left from Y2.
                case DependencyType.FinishToFinish:
                    var leftOffsetFromFinish = otherPositioning.ToFinishMiddleDependencyLinePosition.X * Y1RowculcHalfHeigth;
                    if (leftOffsetFromFinish > Y1Width / 2)
                        leftOffsetFromFinish = Y1Width / 2;
                    var topOffsetFromFinish = otherPositioning.ToFinishTopDependencyLinePosition.Y * Y1RowculcHalfHeigth;
                    targetPoint = new Point(Y2 - leftOffsetFromFinish, rowYNizszy + topOffsetFromFinish);
                    break;

                // Start-to-finish enters near the finish, on the bottom edge when the dependent
                // bar is higher than the predecessor, otherwise on the top edge.
                case DependencyType.StartToFinish:
                    if (Y1TopLeft < X1TopLeft)
                    {
                        var leftOffset = otherPositioning.ToFinishBottomDependencyLinePosition.X * Y1RowculcHalfHeigth;
                        if (leftOffset > Y1Width / 2)
                            leftOffset = Y1Width / 2;
                        var topOffset = otherPositioning.ToFinishBottomDependencyLinePosition.Y * Y1RowculcHalfHeigth;
                        targetPoint = new Point(Y2 - leftOffset, rowCenter - topOffset);
                    }
                    else
                    {
                        var leftOffset = otherPositioning.ToFinishTopDependencyLinePosition.X * Y1RowculcHalfHeigth;
                        if (leftOffset > Y1Width / 2)
                            leftOffset = Y1Width / 2;
                        var topOffset = otherPositioning.ToFinishTopDependencyLinePosition.Y * Y1RowculcHalfHeigth;
                        targetPoint = new Point(Y2 - leftOffset, Y1TopLeft + topOffset);
                    }
                    break;

                // Finish-to-start and the extra type enter near the start, on the top edge when
                // the dependent is level with or below the predecessor, otherwise on the bottom
                // edge.
                default: // FinishToStart
                    if (Y1TopLeft >= X1TopLeft)
                    {
                        var leftOffset = otherPositioning.ToStartTopDependencyLinePosition.X * Y1RowculcHalfHeigth;
                        if (leftOffset > Y1Width / 2)
                            leftOffset = Y1Width / 2;
                        var topOffset = otherPositioning.ToStartTopDependencyLinePosition.Y * Y1RowculcHalfHeigth;
                        targetPoint = new Point(Y1 + leftOffset, Y1TopLeft + topOffset);
                    }
                    else
                    {
                        var leftOffset = otherPositioning.ToStartBottomDependencyLinePosition.X * Y1RowculcHalfHeigth;
                        if (leftOffset > Y1Width / 2)
                            leftOffset = Y1Width / 2;
                        var topOffset = otherPositioning.ToStartBottomDependencyLinePosition.Y * Y1RowculcHalfHeigth;
                        targetPoint = new Point(Y1 + leftOffset, rowCenter - topOffset);
                    }
                    break;
            }

            double leftSourcePoint = sourcePoint.X;
            double topSourcePoint = sourcePoint.Y;
            double leftDependentPoint = targetPoint.X;
            double topDependentPoint = targetPoint.Y;

            var points = new PointCollection();
            points.Add(sourcePoint);
            // The stub moves the source x outward by distanceFromTask: right for finish exits and
            // left for start exits. Start-to-start and finish-to-finish shift the dependent x the
            // same way, so their last leg runs into the bar horizontally.
            switch (dependencyType)
            {
                case DependencyType.FinishToStart:
                case UnroutedDependencyType:
                    leftSourcePoint += distanceFromTask;
                    break;

                case DependencyType.StartToStart:
                    leftSourcePoint -= distanceFromTask;
                    leftDependentPoint -= distanceFromTask;
                    break;

                case DependencyType.FinishToFinish:
                    leftSourcePoint += distanceFromTask;
                    leftDependentPoint += distanceFromTask;
                    break;

                case DependencyType.StartToFinish:
                    leftSourcePoint -= distanceFromTask;
                    break;
            }
            var newSrcPoint = new Point(leftSourcePoint, topSourcePoint);
            // The stub point is added only when it moved, so a zero scale adds no duplicate point.
            if (newSrcPoint!=sourcePoint)points.Add(newSrcPoint);

          
            if (dependencyType != UnroutedDependencyType)
            {
                // Forward case: one horizontal leg at source height to the dependent x, then on to
                // the target. Example: a finish-to-start stub at 209 and an entry at 250 bend at
                // (250, source y). A backward start-to-start or finish-to-finish instead takes one
                // vertical leg at the stub x to the target height.
                if (((dependencyType == DependencyType.FinishToStart ||
                    dependencyType == DependencyType.FinishToFinish) && leftSourcePoint <= leftDependentPoint)
                    || ((dependencyType == DependencyType.StartToStart ||
                    dependencyType == DependencyType.StartToFinish) && leftSourcePoint >= leftDependentPoint)
                    )
                {
                    //jesli kierunek lini od do jest od lewej do prawej - normalna linia
                    points.Add(new Point(leftDependentPoint, topSourcePoint));
                }
                else if (dependencyType == DependencyType.FinishToStart ||
                    dependencyType == DependencyType.StartToFinish)
                {
                    // A backward finish-to-start or start-to-finish detours along a lane half a
                    // stub below the predecessor's bottom when the target is not higher, otherwise
                    // above its top. Example: stub at 209 and entry at 150 go down to bottom plus
                    // 4.5, left to 150, then to the target.
                    double Distance;
                    if (topSourcePoint <= topDependentPoint)
                    {
                        Distance = rowYBottom + distanceFromTaskHelf;
                    }
                    else
                    {
                        Distance = X1TopLeft - distanceFromTaskHelf;
                    }
                    points.Add(new Point(leftSourcePoint, Distance));
                    points.Add(new Point(leftDependentPoint, Distance));
                }
                else
                {
                    //jesli kierunek lini FinishToFinish lub StartToStart
                    points.Add(new Point(leftSourcePoint, topDependentPoint));
                }
            }

            // Only start-to-start and finish-to-finish have a shifted dependent x, so only they
            // add this point before the target.
            var newTargetPoint = new Point(leftDependentPoint, topDependentPoint);
            if (newTargetPoint!=targetPoint)points.Add(newTargetPoint);
            points.Add(targetPoint);

           

            return points;
        }

        // Summary:
        //     Converts a binding target value to the source binding values.
        //
        // Parameters:
        //   value:
        //     The value that the binding target produces.
        //
        //   targetTypes:
        //     The array of types to convert to. The array length indicates the number and
        //     types of values that are suggested for the method to return.
        //
        //   parameter:
        //     The converter parameter to use.
        //
        //   culture:
        //     The culture to use in the converter.
        //
        // Returns:
        //     An array of values that have been converted from the target value back to
        //     the source values.
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only the forward conversion is supported.
            throw new NotSupportedException();
        }
    }
}
