/*
 * Handles events for forms of type DORBEFEN_ConPerChart: a press on closeBtn closes the form,
 * loading builds a resizer from the form definition's default size, later resizes fit the item
 * named rectangle, and closing drops the form's UID from the chart form's shared registry. The
 * isFormResizedForInitialization flag links load and resize, so the resize that follows
 * construction or load is skipped.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;
using System;
using System.Collections.Generic;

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
                var height = RectangleResizer.GetDefaultHeight($@"{Environment.CurrentDirectory}\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                var width = RectangleResizer.GetDefaultWidth($@"{Environment.CurrentDirectory}\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                // A zero height or width read from the XML falls back to 500 by 620, height first,
                // matching the argument order of the other branch.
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
                // Any exception while reading the defaults gets the same fallback size.
                rectangleResizer = new Helpers.RectangleResizer(500, 620);
            }

            isFormResizedForInitialization = true;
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
            // Acts only on the after-action event; the flag is cleared on every call, so only the
            // first resize after load is skipped.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "rectangle");
            }
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events whose extended form type is DORBEFEN_ConPerChart are handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";
        }

    }
}
