/*
 * Builds the right-click menu for DORBEFEN_ItemPrp forms with one shared ContextMenuManager. On
 * each right-click it resets the menu and adds matrix entries when the click is on iprWrdMtx. It
 * adds business partner relations entries unless the form is in view or find mode. It then
 * completes the menu and, after the click, lets the manager finish its handling.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
	[EnableEvent("DORBEFEN_ItemPrp")]
	internal class ItemPropertyContextMenuInitializer : ApplicationRightClickEvent
	{
		public ItemPropertyContextMenuInitializer()
		{
			// The same manager instance serves every right-click, and both helpers register their
			// entries through its CreationManager.
			_contextMenuManager = new CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuManager(false);
		}

		public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
			try
			{
				if (formTypeEx == "DORBEFEN_ItemPrp")
				{
					var form = eventInfo.CurrentForm;
					_contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
					if (eventInfo.ItemUID == "iprWrdMtx")
					{
						// The shared matrix collection is set up on the first right-click on
						// iprWrdMtx and reused on later clicks.
						if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
						{
							MatrixContextMenuManager.InitializeMatrixCollection();
						}
						MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
					}

					// In view or find mode, the relations entries are left out of the menu.
					if (eventInfo.CurrentForm.Mode != BoFormMode.fm_VIEW_MODE && eventInfo.CurrentForm.Mode != BoFormMode.fm_FIND_MODE)
					{
						BusinessPartnerRelationsForm.InitContextMenu("DORBEFEN_ItemDetails", _contextMenuManager.CreationManager, null);
					}

					// This must come after all entries are registered, because entries added later
					// would not be part of the finished menu.
					_contextMenuManager.FinalInitializeMenu(form);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
			try
			{
				if (formTypeEx == "DORBEFEN_ItemPrp")
				{
					var form = eventInfo.CurrentForm;

					_contextMenuManager.AfterRightClickEx(form);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
