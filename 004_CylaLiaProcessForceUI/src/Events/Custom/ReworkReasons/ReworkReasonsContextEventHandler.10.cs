/*
 * For menu clicks "1281" and "1282", the before-click step stores the current form, and the
 * after-click step puts focus on that form's CodBox edit text.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons
{
    [EnableEvent("DORBEFEN_RWReasonCodes")]
	class ReworkReasonsContextEventHandler : ApplicationContextMenuEvent
	{
		public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
			{
				// Stored in mForm so that OnMenuClickAfter works on the same form.
				mForm = menuEvent.CurrentForm;
			}
		}

		public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
			{
				FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
			}
		}
	}
}
