/*
 * Handles the UI events of the form type "DORBEFEN_ConPerChart", which HandleEvent uses to claim
 * its events. After load, a size is read from the form's XML layout and used to build the resizer
 * that later rescales the "rectangle" item. The isFormResizedForInitialization flag is set at
 * construction and after load, and the resize handler clears it, so one resize after either is
 * skipped. Closing the form removes its UID from a shared dictionary on the form class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    [EnableEvent("DORBEFEN_ConPerChart")]
    internal class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {
        public ContinuousPeriodsChartEventHandler() : base()
        {
            // Starting true means the first resize does not use rectangleResizer before
            // OnFormLoadAfter has assigned it.
            isFormResizedForInitialization = true;
        }

        #region OnItemPressed
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "closeBtn")
            {
                itemEvent.CurrentForm.Close();
            }
        }
        #endregion

        #region OnFormLoad
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");

                // A zero in either dimension, or any exception while reading the XML, falls back
                // to a height of 500 and a width of 620.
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

            // Re-arms the skip so the next resize does not rescale the rectangle.
            isFormResizedForInitialization = true;
        }
        #endregion

        #region CloseEvent
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {            
            if (Forms.Custom.ContinuousPeriodsChart.ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
            {
                Forms.Custom.ContinuousPeriodsChart.ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
            }            
        }
        #endregion

        #region FormResizeEvent
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is cleared on every call, before or after action, so only the first resize
            // event after it is set is skipped.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "rectangle" });
            }
            isFormResizedForInitialization = false;
        }
        #endregion

        #region HandleEvent
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";
        }
        #endregion
    }
}
