/*
 * Handles UI events for the continuous-periods chart form type. A close-button press closes the
 * form. Form load builds a RectangleResizer from default height and width read from the form's XML
 * file, falling back to 500 and 620. Later resizes stretch the "rectangle" item through that
 * resizer. Form close drops the form's UID from the chart form's shared dictionary.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    [EnableEvent("DORBEFEN_ConPerChart")]
    internal class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {
        public ContinuousPeriodsChartEventHandler()
        {
            // A set flag makes the next resize event skip resizing and then clear itself, so the
            // resize that comes with opening the form is ignored.
            isFormResizedForInitialization = true;
        }

        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "closeBtn")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var currentFormXmlFilepath = Environment.CurrentDirectory + "\\" + @"UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml";
            try
            {
                var height = RectangleResizer.GetDefaultHeight(currentFormXmlFilepath, "DORBEFEN_ConPerChart_");
                var width = RectangleResizer.GetDefaultWidth(currentFormXmlFilepath, "DORBEFEN_ConPerChart_");
                // If either lookup returns zero, both dimensions fall back together, so a read
                // value is never paired with a default.
                if (height == 0 || width == 0)
                    rectangleResizer = new RectangleResizer(500, 620);
                else
                    rectangleResizer = new RectangleResizer(height, width);
            }
            catch (Exception)
            {
                // A missing or unreadable XML file falls back to the same 500 by 620 default.
                rectangleResizer = new RectangleResizer(500, 620);
            }
            // Set again so the resize that follows loading is skipped.
            isFormResizedForInitialization = true;
        }

        [Log]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
                ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
        }

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var Form = itemEvent.CurrentForm;
                rectangleResizer.Resize(Form, "rectangle");
            }
            // Cleared on every resize event, so only the first one after load is skipped.
            isFormResizedForInitialization = false;
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of this exact type are routed to this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";
        }
    }
}
