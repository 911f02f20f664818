/*
 * Handles events for the continuous periods chart form type. On load it builds a resizer from
 * default dimensions read from the form's XML, and on later resizes it scales the "rectangle"
 * item. A flag shared by the constructor, load and resize handlers skips the first resize call
 * after load. Closing removes the form's UID from a static dictionary on the form class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    [EnableEvent("DORBEFEN_ConPerChart")]
    [Log]
    partial class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form closes in the before phase when the item pressed is "closeBtn".
            if (itemEvent.ItemUID == "closeBtn")
                itemEvent.CurrentForm.Close();
        }

        public ContinuousPeriodsChartEventHandler()
        {
            isFormResizedForInitialization = true;
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both dimensions come from the same XML file, found relative to the process's
                // current directory, using the same prefix.
                int defaultHeight = RectangleResizer.GetDefaultHeight($"{Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                int defaultWidth = RectangleResizer.GetDefaultWidth($"{Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");

                // A zero in either dimension, or any exception while reading, falls back to height
                // 500 and width 620.
                if (defaultHeight == 0 || defaultWidth == 0)
                    this.rectangleResizer = new RectangleResizer(500, 620);
                else
                    this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                this.rectangleResizer = new RectangleResizer(500, 620);
            }

            // Set again here so the resize raised while the form loads does not scale the
            // rectangle.
            this.isFormResizedForInitialization = true;
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Guarded removal keeps the shared dictionary holding only UIDs of forms that are
            // still open.
            if (ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
                ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the after phase resizes, and only once the load-time resize has been skipped.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(form, new[] { "rectangle" });
            }
            // Cleared on every call, before phase included, so at most one resize call after load
            // is skipped.
            this.isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Any other form type is left for other handlers.
            return itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";
        }
    }
}
