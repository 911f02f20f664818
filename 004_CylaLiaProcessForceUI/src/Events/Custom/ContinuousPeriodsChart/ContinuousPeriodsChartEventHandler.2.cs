/*
 * Handles events for the continuous-periods chart form. The close button shuts the form, and
 * loading builds a resizer from the default size in the form's XML definition. Closing removes the
 * form's UID from the shared CapacityCalendarFormUids dictionary, and later resizes stretch the
 * "rectangle" item. The isFormResizedForInitialization flag, set by the constructor and again on
 * load, makes the first resize after it only clear the flag.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    [EnableEvent("DORBEFEN_ConPerChart")]
    internal class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {
        public ContinuousPeriodsChartEventHandler()
        {
            // Starts true so that the first resize event only resets the flag and does not resize.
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
                var defaultHeigth = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                // If either size lookup returns zero, or reading throws, the resizer falls back to
                // 500 high by 620 wide.
                if (defaultHeigth == 0 || defaultWidth == 0)
                    rectangleResizer = new RectangleResizer(500, 620);
                else
                    rectangleResizer = new RectangleResizer(defaultHeigth, defaultWidth);
            }
            catch (System.Exception)
            {
                rectangleResizer = new RectangleResizer(500, 620);
            }
            // The resize that follows loading then clears this flag instead of resizing.
            isFormResizedForInitialization = true;
        }
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (Forms.Custom.ContinuousPeriodsChart.ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
            {
                Forms.Custom.ContinuousPeriodsChart.ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the after-action of a resize that is not the post-load one resizes. The flag is
            // cleared either way, so every later resize goes through.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new[] { "rectangle" });
            }
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type "DORBEFEN_ConPerChart" reach this handler's overrides.
            return itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";
        }

    }
}
