/*
 * Handles SAP Business One UI item events for the continuous periods chart form. The close button
 * closes the form. On load, a resizer is built from default dimensions read from the form's XML
 * file. After the form is resized, that resizer resizes the "rectangle" item. On close, the form's
 * UID is dropped from a dictionary shared through the form class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    [EnableEvent("DORBEFEN_ConPerChart")]
    internal class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starting true makes the first resize event skip resizing.
        /// </summary>
        public ContinuousPeriodsChartEventHandler() => isFormResizedForInitialization = true;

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
                var _rectangleHeight = RectangleResizer.GetDefaultHeight($"{Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                var _rectangleWidth = RectangleResizer.GetDefaultWidth($"{Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                // A zero in either dimension, or any exception while reading, falls back to 500
                // and 620.
                if (_rectangleHeight == 0 || _rectangleWidth == 0)
                    rectangleResizer = new RectangleResizer(500, 620);
                else
                    rectangleResizer = new RectangleResizer(_rectangleHeight, _rectangleWidth);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(500, 620);
            }
            // Re-arms the skip so the resize event that follows loading does not resize.
            isFormResizedForInitialization = true;
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
                ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "rectangle");
            }
            // Cleared on every resize event, so a before-action event also uses up the skip.
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events whose form type matches this string are routed here.
            return itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";
        }
    }
}
