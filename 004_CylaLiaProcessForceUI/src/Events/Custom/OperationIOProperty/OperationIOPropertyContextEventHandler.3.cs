/*
 * Moves focus to the oprCodBox edit text after menu 1281 or 1282 runs on the form. The
 * before-click handler saves the current form in the shared mForm field, and the after-click
 * handler then focuses the box on that form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyContextEventHandler : ApplicationContextMenuEvent
    {
		[Log]
		public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
			if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
			{
				// OnMenuClickAfter uses this saved form rather than its own event's form, so the
				// before handler must run first for the focus to land on the right form.
				mForm = menuEvent.CurrentForm;
			}
		}
		[Log]
		public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
			if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
			{
				FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
			}
		}
    }
}
