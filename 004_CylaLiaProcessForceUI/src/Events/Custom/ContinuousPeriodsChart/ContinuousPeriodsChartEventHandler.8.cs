/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_ConPerChart. Pressing closeBtn
 * closes the form. On load, a RectangleResizer is built from the default size read from the form's
 * XML definition. Later resizes stretch the "rectangle" item, and closing removes the form's UID
 * from the shared CapacityCalendarFormUids map. The isFormResizedForInitialization flag is set by
 * the constructor and by load, then cleared by the next resize, so that first resize is skipped.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FormUtils;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;
using SAPbouiCOM;
using System;
using static CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart.ContinuousPeriodsChartForm;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    [EnableEvent("DORBEFEN_ConPerChart")]
    internal class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {
        public ContinuousPeriodsChartEventHandler()
        {
            // Starts true so the first resize event does nothing; OnFormResizeAfter clears it.
            this.isFormResizedForInitialization = true;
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
            catch (Exception)
            {
                throw;
            }
        }

		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
					int defaultHeight = RectangleResizer.GetDefaultHeight($"{Environment.CurrentDirectory }\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
					int defaultWidth = RectangleResizer.GetDefaultWidth($"{Environment.CurrentDirectory }\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
					// A zero height or width from the XML falls back to 500 high by 620 wide, the
					// same size used when reading the file throws.
					if (defaultHeight == 0 || defaultWidth == 0)
					{
						this.rectangleResizer = new RectangleResizer(500, 620);
					}
					else
					{
						this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
					}
				}
				catch(Exception)
                {
					this.rectangleResizer = new RectangleResizer(500, 620);
				}
				// Re-arms the skip, so the next resize after a load leaves the rectangle alone.
				isFormResizedForInitialization = true;
			}
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Forgets the closed form's UID in the map imported from
                // ContinuousPeriodsChartForm.
                if (CapacityCalendarFormUids.ContainsKey(FormUID))
                {
                    CapacityCalendarFormUids.Remove(FormUID);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only after-action events resize, and only once the skip flag has been cleared.
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[]
                    {
                        "rectangle",
                    });
                }
                // Cleared on every call, before-action ones included, so whichever resize event
                // comes first uses up the skip.
                this.isFormResizedForInitialization = false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events from this form type reach the handlers above.
                return itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
