/*
 * Cancels menu item 1281 on the registered resource calendar standard hours event before it runs,
 * then unfreezes the current form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendarStandardHours
{
    [EnableEvent("DORBEFEN_RscCalStdHrs")]
    class ResourceCalendarStandardHoursContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
			if (menuEvent.MenuUID == "1281")
			{
				base.SetBubbleEvent(false);
				Form currentForm = menuEvent.CurrentForm;
				try
				{
					// Any error from unfreezing is swallowed, so the cancelled click raises
					// nothing.
					currentForm.Freeze(false);
				}
				catch
				{
				}
				finally
				{
					// Runs even if Freeze throws, so the form's COM reference is released.
					Memory.ReleaseComObject(currentForm);
				}
			}
		}
	}
}
