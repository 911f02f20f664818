/*
 * Handles events for forms of type DORBEFEN_ConPerChart and keeps their "rectangle" item sized to
 * the form. On load it builds a RectangleResizer from sizes read from the form's XML definition,
 * falling back to 500 and 620. A shared flag skips the first resize after initialization, and
 * later resizes apply the resizer. Closing a form drops its UID from the chart form's shared
 * registry.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    [EnableEvent("DORBEFEN_ConPerChart")]
    internal class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {
        public ContinuousPeriodsChartEventHandler()
        {
            // Starts true so a resize before load skips the resizer, which this class only assigns
            // in OnFormLoadAfter.
            this.isFormResizedForInitialization = true;
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "closeBtn":
                    itemEvent.CurrentForm.Close();
                    break;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight = RectangleResizer.GetDefaultHeight($"{System.Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                int defaultWidth = RectangleResizer.GetDefaultWidth($"{System.Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");

                // A zero for either dimension uses the same fallback as a read that throws.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    this.rectangleResizer = new RectangleResizer(500, 620);
                }
                else
                {
                    this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (System.Exception)
            {
                this.rectangleResizer = new RectangleResizer(500, 620);
            }
            
            // Makes the next resize event skip the rectangle, so the initial sizing does not call
            // Resize.
            this.isFormResizedForInitialization = true;
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
            {
                ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the after-action phase of a resize, once the post-load skip is spent, resizes
            // the rectangle.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                var f = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(f, new string[]
                {
                    "rectangle"
                });
            }

            // Cleared on every call, before or after action, so just one event is skipped.
            this.isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Claims only events whose form type matches the EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";
        }
    }
}
