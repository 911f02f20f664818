/*
 * Handles UI events for the "DORBEFEN_ConPerChart" form: its close button closes the form, and on
 * close the form's UID is removed from the shared registry in ContinuousPeriodsChartForm. On load
 * it reads default height and width from the form's XML definition to build a RectangleResizer,
 * and resize events then use that resizer to fit the "rectangle" item. The
 * isFormResizedForInitialization flag makes the resize handler skip one resize after construction
 * or load. HandleEvent limits the handler to this form type.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    [EnableEvent("DORBEFEN_ConPerChart")]
    class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {
        public ContinuousPeriodsChartEventHandler()
        {
            // Set so the resize raised while the form first opens does not resize the rectangle.
            isFormResizedForInitialization = true;
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "closeBtn")
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }


        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight, defaultWidth;

                try
                {
                    defaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                    defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");

                    // A zero from either read counts as no usable default, so both fall back
                    // together: height 480 with width 0 still gives 500 by 620.
                    if(defaultHeight == 0 || defaultWidth == 0) rectangleResizer = new RectangleResizer(500, 620);
                    else rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
                catch (Exception)
                {
                    // Any failure while reading the XML, such as a missing file, also uses the 500
                    // by 620 fallback.
                    rectangleResizer = new RectangleResizer(500, 620);
                }
                
                // The form load resets the skip flag, so the resize that follows loading is
                // ignored as well.
                isFormResizedForInitialization = true;

            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The registry is keyed by form UID, and only UIDs that are present are removed.
                if (ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
                {
                    ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
           try
            {
                // Only after-action resizes act, and only when the flag is clear.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form Form;

                    Form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(Form, "rectangle");
                }
                // Cleared on every resize event, skipped or not, so only the first one after
                // initialization is ignored.
                isFormResizedForInitialization = false;
            }
            catch (Exception exc)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Any other form type returns false, so its events do not reach this handler.
                return (itemEvent.FormTypeEx == "DORBEFEN_ConPerChart");
            }
            catch (Exception exc)
            {
                throw;
            }
        }
    }
}
