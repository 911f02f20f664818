/*
 * Handles UI events for the form type "DORBEFEN_ConPerChart": it closes the form when "closeBtn"
 * is pressed, builds a rectangle resizer on load, resizes the "rectangle" item after resizes, and
 * drops the form's UID from ContinuousPeriodsChartForm's shared dictionary after close. A flag set
 * in the constructor and on load makes the next resize event skip resizing. Resizing relies on
 * OnFormLoadAfter having created the resizer first.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using System;
using System.Collections.Generic;
using System.Windows;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ConPerChart")]
    class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {
        public ContinuousPeriodsChartEventHandler() : base()
        {
            this.isFormResizedForInitialization = true;
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if(itemEvent.ItemUID == "closeBtn")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reads the default height and width for the "DORBEFEN_ConPerChart_" prefix from
                // the form's XML file under the working directory.
                int height = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight (System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                int width = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                // If either size is zero, or reading throws, the resizer falls back to 500 by 620.
                if (height != 0 && width != 0)
                    this.rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(height, width);
                else
                    this.rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(500, 620);
            }
            catch (Exception)
            {
                this.rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(500, 620);
            }
            
            isFormResizedForInitialization = true;
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if(ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
            {
                ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
            }
        }

        public override void OnFormResizeAfter(String FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction)
            {

                // Skips the first resize after load, which belongs to form initialization.
                if (!isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "rectangle");
                }
                
            }

            // Cleared on both the before and after phase, so a before-action event alone can use
            // up the skip.
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
           
            // Only events whose FormTypeEx matches this form type reach the handlers above.
            return itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";
        }
    }

}
