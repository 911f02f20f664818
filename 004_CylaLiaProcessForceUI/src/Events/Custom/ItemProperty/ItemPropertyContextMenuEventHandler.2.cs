/*
 * Handles context-menu clicks on the item property form. Before a click on menu 1281 or 1282, it
 * stores the current form in mForm. After a click it does one of four things: adds a matrix row,
 * deletes a matrix row, builds a business partner relations model, or focuses the prpCodTbx edit
 * text on the stored form. The focus step relies on the before handler having run for the same
 * click. Each branch returns or ends the method, so only one applies per click.
 */
using System;
using System.Collections.Generic;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Events.Helpers.MatrixCollectionFields;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent(PackageConstans.DORBEFEN_ItemPrp)]
    class ItemPropertyContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The base handler runs first. The form is captured only for menus 1281 and 1282;
                // any other menu leaves mForm as it was.
                base.OnMenuClickBefore(ref menuEvent, BubbleEvent);





                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception ex)
            {

                // Rethrows with the original stack trace; the catch adds no handling of its own.
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                base.OnMenuClickAfter(ref menuEvent, BubbleEvent);




                // For a new row, a fresh item property document with an empty key tells AddRow
                // which document type it works with. The context menu is then disposed, and the
                // early return keeps the later branches from running.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.NewRow)
                {
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIPR) as IItemProperty);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    return;
                }

                // This branch is reached only when the click was not a NewRow event. It follows
                // the same pattern with DeleteRow.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIPR) as IItemProperty);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    return;
                }

                // Any menu ID that begins with this prefix matches.
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_BusinessPartnerRel"))
                {
                    IItemProperty prp = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIPR) as IItemProperty;
                    // Loading from the form means the model starts from the relations currently on
                    // screen, not from an empty document.
                    prp.LoadFromForm(menuEvent.CurrentForm);
                    BusinessPartnerRelationsModel<IItemProperty, API.Documents.BusinessPartnerRelations.IBusinessPartnerRelations> manager =
                        new BusinessPartnerRelationsModel<IItemProperty, API.Documents.BusinessPartnerRelations.IBusinessPartnerRelations>(menuEvent.CurrentForm, API.Core.ObjectTypes.DORBEFEN_OIPR, prp.BusinessPartnerRelations);
                    manager.Initialize(new List<string> { "DORBEFEN_IPR2" }, null);
                    // The model is stored under the key "manager" for this form's UniqueID, so
                    // other handlers can look it up later.
                    FormDataHolder.SetResource(menuEvent.CurrentForm.UniqueID, "manager", manager);
                    return;
                }

                // Runs only when none of the branches above matched. It uses mForm from the before
                // handler rather than menuEvent.CurrentForm.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "prpCodTbx");
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }
    }
}
