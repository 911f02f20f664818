/*
 * Handles UI events for forms whose FormTypeEx is "DORBEFEN_ConPerChart": pressing "closeBtn"
 * closes the form. On load, a RectangleResizer is built from default dimensions read from the
 * form's XML definition. When a chart form closes, its UID is removed from a static dictionary on
 * ContinuousPeriodsChartForm. A shared flag makes the first resize event after construction or
 * load skip resizing; later resizes reposition the "rectangle" item.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ConPerChart")]
    class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {
        public ContinuousPeriodsChartEventHandler() : base()
        {
            // Starts true so the first resize event received does not apply the resizer.
            this.isFormResizedForInitialization = true;
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            {
                if (itemEvent.ItemUID == "closeBtn")
                {
                    itemEvent.CurrentForm.Close();
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            {
                try
                {
                    int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ContinuousPeriodsChart\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                    // A zero from either lookup is treated as missing, and both dimensions fall
                    // back to 500 and 620.
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        rectangleResizer = new RectangleResizer(500, 620);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }
                }
                catch (Exception)
                {
                    // Any failure while reading the XML file uses the same fallback values.
                    rectangleResizer = new RectangleResizer(500, 620);
                }
                // The resize that follows loading is therefore skipped.
                isFormResizedForInitialization = true;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            {
                // Drops the closed form's entry from the shared dictionary when it is present.
                if (ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
                {
                    ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
                }
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            {
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { "rectangle" });
                }
                // Cleared on every call, so only the first resize after load is skipped.
                isFormResizedForInitialization = false;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent) {
            return itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";
        }
    }
}
