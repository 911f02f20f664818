/*
 * Handles UI events for the continuous periods chart form: the close button closes it, load sizes
 * a resizer from the form's XML layout, and later resizes rescale the "rectangle" item. A flag set
 * at construction and after load makes the next resize event skip rescaling. Closing removes the
 * form's UID from the chart form's shared dictionary.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    [EnableEvent("DORBEFEN_ConPerChart")]
    internal class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
    {
        public ContinuousPeriodsChartEventHandler()
		{
			// Makes the first resize event skip rescaling.
			this.isFormResizedForInitialization = true;
		}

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
				int defaultHeight = RectangleResizer.GetDefaultHeight(string.Concat(Environment.CurrentDirectory, "\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml"), "DORBEFEN_ConPerChart_");
				int defaultWidth = RectangleResizer.GetDefaultWidth(string.Concat(Environment.CurrentDirectory, "\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml"), "DORBEFEN_ConPerChart_");
				// A zero height or width from the layout, or any exception while reading it, falls
				// back to 500 high by 620 wide.
				if (defaultHeight == 0 || defaultWidth == 0)
				{
					this.rectangleResizer = new RectangleResizer(500, 620);
				}
				else
				{
					this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
				}
			}
			catch (Exception)
			{
				this.rectangleResizer = new RectangleResizer(500, 620);
			}
			// Marks the next resize event to skip rescaling.
			this.isFormResizedForInitialization = true;
		}

		public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
		{
			if (ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
			{
				ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
			}
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
			{
				SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
				this.rectangleResizer.Resize(currentForm, new string[] { 
					"rectangle"
				});
			}
			// Cleared on every resize, so only the first one after construction or load is
			// skipped.
			this.isFormResizedForInitialization = false;
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			// Only events of this form type reach the handlers above.
			return itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";
		}
	}
}
