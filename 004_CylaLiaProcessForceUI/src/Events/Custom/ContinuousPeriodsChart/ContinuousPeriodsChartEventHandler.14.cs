/*
 * Handles events for forms of type "DORBEFEN_ConPerChart". The close button closes the form, and
 * closing removes the form's UID from a shared static dictionary on ContinuousPeriodsChartForm. On
 * load, a RectangleResizer is built from default sizes read from the form's XML definition. The
 * flag isFormResizedForInitialization makes the resize handler skip one resize event after
 * construction or load. After that, each after-action resize runs the resizer on the item
 * "rectangle".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menus;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
	[EnableEvent("DORBEFEN_ConPerChart")]
	class ContinuousPeriodsChartEventHandler : ApplicationItemEvent
	{
		public ContinuousPeriodsChartEventHandler()
		{
			isFormResizedForInitialization = true;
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
				int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
				int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ContinuousPeriodsChart\\DORBEFEN_ContinuousPeriodsChartForm.xml", "DORBEFEN_ConPerChart_");
				// If the height or width is zero, or if reading them throws, the size falls back
				// to 500 by 620.
				if(height == 0 || width == 0)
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
			// Set again so that the next resize event is skipped.
			isFormResizedForInitialization = true;

		
			
		}

		public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
		{
			if (Forms.Custom.ContinuousPeriodsChart.ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey(FormUID))
			{
				Forms.Custom.ContinuousPeriodsChart.ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove(FormUID);
			}
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
			{
				var form = itemEvent.CurrentForm;

				rectangleResizer.Resize(form, "rectangle");
			}
			// Cleared on every call, before or after action, so only one resize event is skipped.
			isFormResizedForInitialization = false;

		}
		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			return itemEvent.FormTypeEx == "DORBEFEN_ConPerChart";
		}
	}
}
