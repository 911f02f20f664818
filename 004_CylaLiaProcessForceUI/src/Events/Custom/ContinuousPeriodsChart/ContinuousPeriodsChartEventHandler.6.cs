/*
 * Handles the item events of the "DORBEFEN_ConPerChart" form: the close button closes it, and
 * resizes stretch its "rectangle" item. On load, the default size is read from the form's XML
 * definition and used to build the resizer. A flag set by the constructor and again on load makes
 * the next resize event only clear the flag. On close, the form's UID is removed from a static
 * dictionary on the form class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    [EnableEvent("DORBEFEN_ConPerChart")]
    class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {

        public ContinuousPeriodsChartEventHandler()
        {
            // Starts true so a resize that arrives before OnFormLoadAfter has built
            // rectangleResizer does not call Resize.
            isFormResizedForInitialization = true;
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            try
            {
                if (itemEvent.ItemUID == "closeBtn")
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (Exception) {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent) {

            // rectangleResizer has to be initializer here because OnFormResizeAfter is called before forms is set to resizable
            try
            {
                var height = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\" + "DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                var width = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\" + "DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                // If either dimension reads as zero, both fall back to the same 500 high by 620
                // wide size used when reading throws.
                if (height == 0 || width == 0)
                {
                    rectangleResizer = new UI.Events.Helpers.RectangleResizer(500, 620);
                }
                else
                {
                    rectangleResizer = new UI.Events.Helpers.RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new UI.Events.Helpers.RectangleResizer(500, 620);
            }

            // Re-arms the skip, so the resize event that follows loading only clears the flag.
            isFormResizedForInitialization = true;
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent) {
            try
            {
                // The static dictionary is keyed by form UID, so removing the entry keeps it from
                // outliving the closed form.
                if (ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
                {
                    ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
                }
            }
            catch (Exception)
            {
                throw;
            }


        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) {
            try
            {
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "rectangle");
                }
                // Cleared on every resize event, before-action ones included: after load, the
                // first event is skipped and the next after-action event resizes.
                isFormResizedForInitialization = false;

            }
            catch (Exception)
            {
                throw;
            }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try { 
                // Only events from this form type are routed to this handler.
                return itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
