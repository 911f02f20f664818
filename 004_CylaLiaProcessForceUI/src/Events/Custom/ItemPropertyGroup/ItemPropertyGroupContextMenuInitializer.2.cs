/*
 * Builds the context menu for the "ipgSubMtx" matrix when the user right-clicks it on forms of
 * type "DORBEFEN_ItemPrpGrp". Right-clicks elsewhere are ignored, and the "after" callback does
 * nothing.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
	[Log]
	[EnableEvent("DORBEFEN_ItemPrpGrp")]
	class ItemPropertyGroupContextMenuInitializer : ApplicationRightClickEvent
	{
		public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
			if (formTypeEx == "DORBEFEN_ItemPrpGrp")
			{
				var tmpForm = eventInfo.CurrentForm;
				if (eventInfo.ItemUID == "ipgSubMtx")
				{
					// The matrix collection is set up lazily, only on the first qualifying
					// right-click, and is reused after that.
					if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
					{
						MatrixContextMenuManager.InitializeMatrixCollection();
					}

					MenuItem tmpMenu = ConnectionHolder.Application.Menus.Item("1280");

					// Menu "1280" is passed by reference so the manager can fill it with entries
					// for this form type.
					MatrixContextMenuManager.InitializeContextMenu(tmpForm.TypeEx, eventInfo, ref tmpMenu);
				}
			}
		}

		public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
		}
	}
}
