/*
 * Handles context-menu clicks on the resource calendar view, and after the standard-hours entry is
 * clicked it makes sure a standard-hours configuration exists before opening its form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.Calendars.ResourceCalendarStandardHours;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendarView
{
	[CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_RscCalView")]
	class ResourceCalendarViewContextMenuEventHandler : ApplicationContextMenuEvent
	{
		[Log]
		public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
		}

		[Log]
		public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			if (menuEvent.MenuUID == "ConfStdHours")
			{
				// The configuration is created only when missing, so repeated clicks reuse it
				// instead of creating duplicates.
				if (!ResourceCalendarStandardHoursForm.IsConfigurationAvailable())
				{
					ResourceCalendarStandardHoursForm.CreateConfiguration();
				}

				FormOpener.OpenMasterDataForm("DORBEFEN_RscCalStdHrs", "00000001", ObjectTypes.AddonForms, false);
			}
		}
	}
}
