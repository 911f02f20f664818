/*
 * Runs the continuous periods chart form: the close button closes it, loading builds a resizer
 * from the default height and width in the form's XML definition, and later resizes stretch the
 * "rectangle" item. Closing removes the form's UID from the form class's static dictionary. A
 * shared flag is set at construction and after each load and is cleared by every resize event, so
 * the first resize after a load is skipped.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    [EnableEvent("DORBEFEN_ConPerChart")]
    internal class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {
        public ContinuousPeriodsChartEventHandler() => isFormResizedForInitialization = true;

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "closeBtn")
                itemEvent.CurrentForm.Close();
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both sizes are read from the same XML file with the same prefix. If either is
                // zero, or any exception is thrown, 500 and 620 are used in the height and width
                // positions.
                var h = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml",
                    "DORBEFEN_ConPerChart_");
                var w = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml",
                    "DORBEFEN_ConPerChart_");
                if (h == 0 || w == 0)
                    rectangleResizer = new RectangleResizer(500, 620);
                else
                    rectangleResizer = new RectangleResizer(h, w);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(500, 620);
            }

            // Re-arms the skip so the resize that follows loading does not run the resizer.
            isFormResizedForInitialization = true;
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The removal is guarded, so closing a form that was never listed leaves the
            // dictionary unchanged.
            if (ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
                ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "rectangle" });
            }

            // The flag is cleared on every call, whichever branch ran, so only the first resize
            // after a load is skipped.
            isFormResizedForInitialization = false;
        }

        /// <summary>
        /// Only forms of type DORBEFEN_ConPerChart are handled here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";
    }
}
