/*
 * Reacts to menu clicks on "DORBEFEN_ItemPrp" forms. Before a click on menu "1281" or "1282" it
 * stores the current form in mForm, and after that click it puts focus on the form's "prpCodTbx"
 * edit text. After any other click, it does one of three things. Add and delete matrix actions go
 * to MatrixContextMenuManager with a new item-property document, and the context menu is then
 * disposed. Menus whose UID starts with "DORBEFEN_BusinessPartnerRel" load the form into a
 * document and register a business partner relations model as the form's "manager" resource.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Tools;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyContextMenuEventHandler : ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Only these two menu IDs store the form, and the matching after-click branch reads
            // mForm, so it depends on this before-click step having run first.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The branches are tested in order, so a menu classified as add or delete never
            // reaches the UID checks below.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // A new item-property document is created on each call and passed to the manager
                // together with the event.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetails) as API.Documents.ItemProperty.IItemProperty);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }

            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetails) as API.Documents.ItemProperty.IItemProperty);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_BusinessPartnerRel"))
            {
                // The document is filled from the current form, so its BusinessPartnerRelations
                // collection holds the form's data before the model wraps it.
                var oDocument = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetails) as API.Documents.ItemProperty.IItemProperty;
                (oDocument as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                BusinessPartnerRelationsModel<API.Documents.ItemProperty.IItemProperty, API.Documents.BusinessPartnerRelations.IBusinessPartnerRelations> model = new BusinessPartnerRelationsModel<API.Documents.ItemProperty.IItemProperty, API.Documents.BusinessPartnerRelations.IBusinessPartnerRelations>(menuEvent.CurrentForm, API.Core.ObjectTypes.ItemDetails, oDocument.BusinessPartnerRelations);
                model.Initialize(new List<string> { "DORBEFEN_IPR2" }, null);
                // The model is stored under the form's UniqueID with the key "manager", so later
                // code can find it for this form by that pair.
                FormDataHolder.SetResource(menuEvent.CurrentForm.UniqueID, "manager", model);
            }
            else if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // mForm is the form captured in OnMenuClickBefore, not menuEvent.CurrentForm.
                FormTools.SetFocusOnEditTextItem(mForm, "prpCodTbx");
            }
        }
    }
}
