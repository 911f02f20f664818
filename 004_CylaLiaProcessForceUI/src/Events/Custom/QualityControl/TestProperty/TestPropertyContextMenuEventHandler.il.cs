/*
 * Reacts to menu clicks on the DORBEFEN_TestPrp form. Before a click on menu 1281 or 1282 it keeps
 * the current form in mForm, and after that click it sets focus on the tprCodTbx field of that
 * saved form, so the Before handler has to run first. Matrix Add and Delete commands become row
 * changes through MatrixContextMenuManager, each with a fresh, empty TestProperty document, and
 * the context menu is disposed afterwards. Menus whose ID starts with DORBEFEN_BusinessPartnerRel
 * build a relations model from the form's data and store it on the form under the key manager.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
	using System;
	
	[global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TestPrp")]
	internal partial class TestPropertyContextMenuEventHandler : global::CylaLia.Core.UI.Events.ApplicationContextMenuEvent
	{
		public override void OnMenuClickBefore(ref global::CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
		{
			// Only these two menu IDs update mForm; any other click leaves the form stored earlier
			// in place.
			if (((menuEvent.MenuUID == "1281") || (menuEvent.MenuUID == "1282")))
			{
				mForm = menuEvent.CurrentForm;
			}
		}

		public override void OnMenuClickAfter(ref global::CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
		{
			// The branches are exclusive and checked in order, so a click classed as Add or Delete
			// never reaches the prefix check or the 1281/1282 check below.
			if (((global::CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.GetContextMenuEventType(menuEvent)) == (global::CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.ContextMenuEventType.Add)))
			{
				global::CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.AddRow(menuEvent, global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(global::System.String.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.TestProperty) as global::CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty.ITestProperty);
				global::CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.DisposeContextMenu(menuEvent);
			}
			else if (((global::CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.GetContextMenuEventType(menuEvent)) == (global::CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.ContextMenuEventType.Delete)))
			{
				global::CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.DeleteRow(menuEvent, global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(global::System.String.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.TestProperty) as global::CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty.ITestProperty);
				global::CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.DisposeContextMenu(menuEvent);
			}
			else if (menuEvent.MenuUID.StartsWith("DORBEFEN_BusinessPartnerRel"))
			{
				// A new document is filled from the form's current values, so its
				// BusinessPartnerRelations collection matches what is on screen before it is
				// handed to the model.
				global::CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty.ITestProperty document = global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(global::System.String.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.TestProperty) as global::CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty.ITestProperty;
				((object)document as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
				global::CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations.BusinessPartnerRelationsModel<global::CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty.ITestProperty, global::CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations.IBusinessPartnerRelations> manager = new global::CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations.BusinessPartnerRelationsModel<global::CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty.ITestProperty, global::CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations.IBusinessPartnerRelations>(menuEvent.CurrentForm, global::CylaLia.ProcessForce.API.Core.ObjectTypes.TestProperty, document.BusinessPartnerRelations);
				// DORBEFEN_TPR2 is the only table handed to the relations model here.
				manager.Initialize(new System.Collections.Generic.List<string>() { "DORBEFEN_TPR2" });
				// The model is stored under the form's UniqueID with the key manager, so code
				// working on the same form can look it up later.
				global::CylaLia.Core.UI.Tools.FormDataHolder.SetResource(menuEvent.CurrentForm.UniqueID, "manager", manager);
			}
			else if (((menuEvent.MenuUID == "1281") || (menuEvent.MenuUID == "1282")))
			{
				// This uses the form saved in OnMenuClickBefore rather than menuEvent.CurrentForm.
				global::CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "tprCodTbx");
			}
		}
	}
}
