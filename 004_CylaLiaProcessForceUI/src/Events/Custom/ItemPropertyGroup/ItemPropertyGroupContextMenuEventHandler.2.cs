/*
 * Adds and deletes rows of the item property group matrix through the shared matrix context-menu
 * manager and restores focus after menu commands "1281" and "1282". The "before" callback captures
 * the current form, and the "after" callback later uses it, so the two must run in that order for
 * the same click.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
	[Log]
	[EnableEvent("DORBEFEN_ItemPrpGrp")]
	class ItemPropertyGroupContextMenuEventHandler : ApplicationContextMenuEvent
	{
		public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
			{
				// Keep the form from the "before" phase, because the focus step in
				// OnMenuClickAfter reads mForm rather than the event.
				mForm = menuEvent.CurrentForm;
			}
		}

		public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			// Each row action gets a freshly created item property group document, built by the
			// factory with an empty string and cast to the document interface.
			if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
			{
				MatrixContextMenuManager.AddRow(menuEvent, API.Core.Factory.UdoFactoryClass.CreateDocument(
					string.Empty,
					CylaLia.ProcessForce.API.Core.ObjectTypes.pfItemPropertyGroup) as CylaLia.ProcessForce.API.Documents.ItemPropertyGroup.IItemPropertyGroup);
				// Dispose and return right away, so an add or delete never falls through to the
				// focus step below.
				MatrixContextMenuManager.DisposeContextMenu(menuEvent);
				return;
			}

			if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
			{
				MatrixContextMenuManager.DeleteRow(menuEvent, API.Core.Factory.UdoFactoryClass.CreateDocument(
				string.Empty,
				CylaLia.ProcessForce.API.Core.ObjectTypes.pfItemPropertyGroup) as CylaLia.ProcessForce.API.Documents.ItemPropertyGroup.IItemPropertyGroup);
				MatrixContextMenuManager.DisposeContextMenu(menuEvent);
				return;
			}
			if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
			{
				// If OnMenuClickBefore did not store a form for this click, mForm holds whatever
				// was stored earlier.
				FormTools.SetFocusOnEditTextItem(this.mForm, "grpCodTbx");
			}
		}
	}
}
