/*
 * Handles UI events for the continuous periods chart form type. On load it reads default height
 * and width from the form's XML file and builds a RectangleResizer from them, falling back to 500
 * and 620 when either is zero or reading fails. Later resizes reshape the "rectangle" item, except
 * the first resize after construction or load. Closing drops the form's UID from the shared
 * ContinuousPeriodsChartForm.CapacityCalendarFormUids dictionary.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    [EnableEvent("DORBEFEN_ConPerChart")]
    class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {
        public ContinuousPeriodsChartEventHandler()
        {
            // Set so the first resize event is skipped.
            isFormResizedForInitialization = true;
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "closeBtn")
                itemEvent.CurrentForm.Close();
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A zero from either lookup uses the fallback size.
                var height = RectangleResizer.GetDefaultHeight(
                    Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml",
                    "DORBEFEN_ConPerChart_");
                var width = RectangleResizer.GetDefaultWidth(
                    Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml",
                    "DORBEFEN_ConPerChart_");

                if (height == 0 || width == 0)
                    rectangleResizer = new RectangleResizer(500, 620);

                else
                    rectangleResizer = new RectangleResizer(height, width);
            }
            catch (Exception)
            {
                // Any exception while reading sizes gives the same fallback as a zero dimension.
                rectangleResizer = new RectangleResizer(500, 620);
            }

            // Re-armed so the resize that follows loading is skipped.
            isFormResizedForInitialization = true;
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
                ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is cleared on every call, so one event is skipped: load sets it, the first
            // resize clears it, the second resizes.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                // Uses the resizer built in OnFormLoadAfter.
                rectangleResizer.Resize(form, "rectangle");
            }
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type "DORBEFEN_ConPerChart" are routed to this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";
        }
    }
}
