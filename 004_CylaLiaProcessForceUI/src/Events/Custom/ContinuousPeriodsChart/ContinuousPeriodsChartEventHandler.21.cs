/*
 * Handles events for the form type "DORBEFEN_ConPerChart". The close button closes the form, and
 * form load builds a RectangleResizer from default sizes read from the form's XML file. Resize
 * events after the first one stretch the "rectangle" item, and closing the form removes its UID
 * from ContinuousPeriodsChartForm.CapacityCalendarFormUids. The constructor, OnFormLoadAfter and
 * OnFormResizeAfter share the isFormResizedForInitialization flag, so the first resize event after
 * construction or load is skipped.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    [EnableEvent("DORBEFEN_ConPerChart")]
    internal class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {
        public ContinuousPeriodsChartEventHandler()
        {
            // Starting true means the first resize event does not call Resize before
            // OnFormLoadAfter has assigned rectangleResizer.
            this.isFormResizedForInitialization = true;
        }

        public override void OnItemPressedBefore(string FormUID,
            ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "closeBtn") itemEvent.CurrentForm.Close();
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log(AttributeExclude = false)]
        public override void OnFormLoadAfter(string FormUID,
            ref PItemEvent itemEvent)
        {
            try
            {
                
                int height = RectangleResizer.GetDefaultHeight(
                    Environment.CurrentDirectory + @"\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml",
                    "DORBEFEN_ConPerChart_");
                int width = RectangleResizer.GetDefaultWidth(
                    Environment.CurrentDirectory + @"\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml",
                    "DORBEFEN_ConPerChart_");

                // If either lookup returns zero, the resizer falls back to 500 by 620, the same
                // size used when a lookup throws.
                if (height == 0 || width == 0)
                {
                    this.rectangleResizer = new RectangleResizer(500, 620);
                }
                else
                {
                    this.rectangleResizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception e)
            {
                this.rectangleResizer = new RectangleResizer(500, 620);                
            }

            // Set after load so the resize event that comes while the form opens is ignored.
            this.isFormResizedForInitialization = true;
        }

        public override void OnFormCloseAfter(string FormUID,
            ref PItemEvent itemEvent)
        {
            try
            {
               // Removes the closed form's UID from the shared dictionary. A UID that is not in
               // the dictionary is left alone.
               if (Forms.Custom.ContinuousPeriodsChart.ContinuousPeriodsChartForm.CapacityCalendarFormUids
                    .ContainsKey(FormUID))
                {
                    Forms.Custom.ContinuousPeriodsChart.ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(
                        FormUID);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only after-action events with the flag clear resize the form. For example, the
                // first resize after load only clears the flag, and the next one resizes.
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(form, "rectangle");
                }

                // Cleared on every call, including before-action events, so any one resize event
                // uses up the skip.
                this.isFormResizedForInitialization = false;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Claims only events whose FormTypeEx matches the name given in the EnableEvent
                // attribute.
                return (itemEvent.FormTypeEx == "DORBEFEN_ConPerChart");
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
