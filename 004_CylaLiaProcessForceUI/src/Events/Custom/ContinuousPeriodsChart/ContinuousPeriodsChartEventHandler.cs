/*
 * Handles events for the continuous-periods chart form: the close button closes it, loading builds
 * a resizer from the form's XML layout, later resizes refit the "rectangle" item, and closing
 * removes the form's UID from the form class's static registry. A shared flag makes the resize
 * handler skip the first resize after loading.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    [EnableEvent("DORBEFEN_ConPerChart")]
    class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {
        public ContinuousPeriodsChartEventHandler()
        {
            // Set here so the first resize after construction is skipped.
            isFormResizedForInitialization = true;
        }

        [LogException] 
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "closeBtn")
                itemEvent.CurrentForm.Close();
        }

        [LogException]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both sizes are read from the same form XML under the working directory. If
                // either size is zero, or reading throws, the handler falls back to 500 and 620,
                // passed height first as in the else branch.
                var defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                if (defaultHeight == 0 || defaultWidth == 0)
                    rectangleResizer = new RectangleResizer(500, 620);
                else rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(500, 620);
            }

            // Set again so the resize that comes as the form opens is skipped.
            isFormResizedForInitialization = true;
        }

        [LogException]

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
                ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
        }

        [LogException]

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // This relies on OnFormLoadAfter having created rectangleResizer. Every call clears
            // the flag, including a before-action event, so only the first resize after loading is
            // skipped.
            if (!itemEvent.BeforeAction)
                if (!isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "rectangle");
                }
            isFormResizedForInitialization = false;
        }

        [LogException]

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events for this form type reach this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";

        }
    }
}
