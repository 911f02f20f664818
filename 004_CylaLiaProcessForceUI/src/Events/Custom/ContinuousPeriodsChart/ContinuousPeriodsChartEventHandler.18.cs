/*
 * Handles SAP Business One UI events for one custom chart form type. On load it reads a default
 * size from the form's XML file and builds a resizer, which later resize events apply to the
 * "rectangle" item. Pressing closeBtn closes the form, and closing removes its UID from the shared
 * dictionary on ContinuousPeriodsChartForm. The isFormResizedForInitialization flag makes the
 * first resize after load do nothing.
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
    class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {

        public ContinuousPeriodsChartEventHandler()
        {
            // Set here and again after load so that the resize raised while the form opens is
            // ignored.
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
                int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory
                    + "\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory
                    + "\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                // If either read dimension is zero, the code falls back to 500 by 620, the same
                // size used when reading throws.
                if (height == 0 || width == 0)
                {
                    rectangleResizer = new RectangleResizer(500, 620);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(500, 620);
            }
            isFormResizedForInitialization = true;
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
            {
                // Removes the closed form's entry so the shared map keeps no UID of a form that is
                // gone.
                ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is cleared after every call, so only the first resize after load is skipped
            // and each later after-action resize rescales the "rectangle" item.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "rectangle" });
            }
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_ConPerChart");
        }
    }
}
