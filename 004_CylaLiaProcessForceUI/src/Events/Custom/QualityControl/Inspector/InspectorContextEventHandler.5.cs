using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using CylaLia.ProcessForce.API.UI.Tools;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
	[EnableEvent("DORBEFEN_Inspector")]
	class InspectorContextEventHandler : ApplicationContextMenuEvent
	{
		// <summary>
		// Remembers the current form when the find or add menu is clicked.
		// </summary>
		public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			try
			{
				if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
				{
					// The form is captured here because the after-click handler reuses it; the
					// find or add command can change the active form, so reading it only after the
					// command would target the wrong form.
					mForm = menuEvent.CurrentForm;
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		// <summary>
		// Sets the focus on the inspector code field after the find or add menu is clicked.
		// </summary>
		public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			try
			{
				if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
				{
					// Runs after the command.
					FormTools.SetFocusOnEditTextItem(mForm, "insCodTbx");
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}
	}
}
