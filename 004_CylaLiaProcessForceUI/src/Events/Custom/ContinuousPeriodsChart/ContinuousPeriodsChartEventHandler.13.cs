#if postsharp
using PostSharp.Patterns.Diagnostics;
#endif

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;

using NLog;

using SAPbouiCOM;

using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    [EnableEvent("DORBEFEN_ConPerChart")]
    [ExtremeLogging]
    internal class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {
        public ContinuousPeriodsChartEventHandler()
        {
            isFormResizedForInitialization = true;
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "closeBtn")
                itemEvent.CurrentForm.Close();
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // sets the rectangle resizer - if not cought, default size is set
                int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
                int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");

                if (height == 0 || width == 0)
                    rectangleResizer = new RectangleResizer(500, 620);
                else
                    rectangleResizer = new RectangleResizer(height, width);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(500, 620);
            }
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

                // Resize a rectangle object
                rectangleResizer.Resize(form, "rectangle");
            }
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";
        }
    }
}
