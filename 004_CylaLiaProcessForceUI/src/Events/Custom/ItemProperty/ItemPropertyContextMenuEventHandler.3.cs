/*
 * Handles context-menu clicks on DORBEFEN_ItemPrp forms. Before a click on menu 1281 or 1282 it
 * keeps the current form in mForm, and after that click it puts focus on that form's prpCodTbx
 * field, so the before step must run first. After an add-variant or delete click, it adds or
 * removes a matrix row through MatrixContextMenuManager and then disposes the menu. For business
 * partner relation menus, it loads the form into an item-property document, builds a relations
 * model from it and stores that model for the form.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Constants.UI.ItemProperty;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
	[EnableEvent("DORBEFEN_ItemPrp")]
	internal class ItemPropertyContextMenuEventHandler : ApplicationContextMenuEvent
	{
		public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			try
			{
				if(menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
				{
					mForm = menuEvent.CurrentForm;
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			try
			{
				if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddVariant)
				{
					// Each click gets a fresh, empty item-property document, which AddRow uses as
					// the row template.
					var variant = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
					MatrixContextMenuManager.AddRow(menuEvent, variant);
					// The menu is disposed only after the row change, so the change still sees the
					// menu state.
					MatrixContextMenuManager.DisposeContextMenu(menuEvent);
				}
				else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
				{
					var variant = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
					MatrixContextMenuManager.DeleteRow(menuEvent, variant);

					MatrixContextMenuManager.DisposeContextMenu(menuEvent);
				}
				else if (menuEvent.MenuUID.StartsWith("DORBEFEN_BusinessPartnerRel"))
				{
					// The document is filled from the form, so its BusinessPartnerRelations match
					// what is on screen before the model wraps them.
					var businessDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
					((UIUDOBean)businessDoc).LoadFromForm(menuEvent.CurrentForm);

					var manager = new BusinessPartnerRelationsModel<IItemProperty, API.Documents.BusinessPartnerRelations.IBusinessPartnerRelations>(menuEvent.CurrentForm, ObjectTypes.ItemProperty, businessDoc.BusinessPartnerRelations);

					manager.Initialize(new System.Collections.Generic.List<string>
					{
						"DORBEFEN_IPR2"
					}, null);
					// The model is stored under the form's UniqueID with the key "manager", so
					// other handlers for the same form can look it up.
					FormDataHolder.SetResource(menuEvent.CurrentForm.UniqueID, "manager", manager);
				}
				else if(menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
				{
					// This uses the form kept in OnMenuClickBefore, not menuEvent.CurrentForm.
					FormTools.SetFocusOnEditTextItem(mForm, "prpCodTbx");
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
