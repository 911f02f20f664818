/*
 * Handles item events of the "DORBEFEN_ConPerChart" form. A press on "closeBtn" closes the form,
 * and a close removes the form's UID from ContinuousPeriodsChartForm.CapacityCalendarFormUids. On
 * load it builds a RectangleResizer from default sizes read from the form's XML definition,
 * falling back to 500 and 620. Later resizes pass the form and item "rectangle" to that resizer.
 * The isFormResizedForInitialization flag makes the resize event that follows construction or load
 * be skipped.
 */
using System;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    [EnableEvent("DORBEFEN_ConPerChart")]
    class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {
        public ContinuousPeriodsChartEventHandler()
        {
            // Set so the first resize event is skipped rather than calling Resize before
            // OnFormLoadAfter has created a resizer.
            isFormResizedForInitialization = true;
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "closeBtn")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                // Both dimensions are read from the same XML file with the same prefix.
                var height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml"
                  , "DORBEFEN_ConPerChart_");
                var width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml"
                    , "DORBEFEN_ConPerChart_");
                // A zero in either dimension discards both values; otherwise the values read from
                // the file are used.
                if (height == 0 || width == 0)
                    rectangleResizer = new RectangleResizer(500, 620);
                else
                    rectangleResizer = new RectangleResizer(height, width);
            }
            catch (Exception)
            {
                // Any exception while reading falls back to the same default size.
                rectangleResizer = new RectangleResizer(500, 620);
            }

            // Re-armed so the resize raised by the load itself is ignored.
            isFormResizedForInitialization = true;
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The UID is removed only if it is present.
            if (ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
            {
                ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action events resize. The flag is cleared at the end of every call, so
            // exactly one event is skipped after each arming.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form retFrm;
                retFrm = itemEvent.CurrentForm;
                rectangleResizer.Resize(retFrm, "rectangle");
            }
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";
        }
    }
}
