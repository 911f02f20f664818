/*
 * Handles the events of forms whose type is DORBEFEN_ConPerChart. Loading reads the form's default
 * size from its XML definition, and later resizes use that size to rescale the "rectangle" item.
 * The first resize event after construction or load is skipped. Closing removes the form's UID
 * from the form class's static CapacityCalendarFormUids map.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    [EnableEvent("DORBEFEN_ConPerChart")]
    internal class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {
        public ContinuousPeriodsChartEventHandler() : base()
        {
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
                // Both sizes come from the form XML under the current working directory, looked up
                // with the "DORBEFEN_ConPerChart_" prefix.
                var DefaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                var DefaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");

                // If either size is zero, it falls back to 500 high and 620 wide.
                if (DefaultHeight != 0 && DefaultWidth != 0)
                {
                    rectangleResizer = new RectangleResizer(DefaultHeight, DefaultWidth);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(500, 620);
                }

            }
            catch (Exception)
            {
                // If reading fails, the same fallback applies, so rectangleResizer is set once
                // loading finishes.
                rectangleResizer = new RectangleResizer(500, 620);
            }

            // This makes the resize event that follows loading be skipped.
            isFormResizedForInitialization = true;
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Removing the UID on close keeps the map from holding forms that no longer exist.
            if (ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
            {
                ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "rectangle");
            }
            // This runs for every resize event, including before-phase ones, so only the first
            // event after initialization is skipped.
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";
        }
    }
}
