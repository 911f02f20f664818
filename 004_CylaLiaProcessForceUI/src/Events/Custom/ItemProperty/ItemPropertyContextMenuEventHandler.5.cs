/*
 * Handles menu clicks on the item property form. Before a click on menu 1281 or 1282 it stores the
 * form in mForm. After a click, it sends matrix add-row and delete commands to
 * MatrixContextMenuManager together with a new empty item property document. Partner-relation
 * menus instead rebuild a relations model from the form and store it. Menus 1281 and 1282 end by
 * focusing the code text box on the stored form. mForm is set in the before step and read in the
 * after step, so the focus call depends on the before handler having run for the same click.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    internal partial class ItemPropertyContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Every other menu UID returns without touching mForm, so mForm keeps whatever form an
        /// earlier 1281 or 1282 click stored.
        /// </summary>
        public override void OnMenuClickBefore(
          ref PMenuEvent menuEvent,
          bool BubbleEvent)
        {
            if (!(menuEvent.MenuUID == "1281") && !(menuEvent.MenuUID == "1282"))
                return;
            mForm = menuEvent.CurrentForm;
        }

        public override void OnMenuClickAfter(
          ref PMenuEvent menuEvent,
          bool BubbleEvent)
        {
            // The event type is read once per branch, so a delete click evaluates
            // GetContextMenuEventType twice. Only AddRow and Delete are handled in this chain;
            // every other type falls through to the else.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                // A fresh empty document is built on each click and passed to AddRow; nothing from
                // the form is loaded into it here.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty);
                // The context menu is disposed only after AddRow returns.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                // DeleteRow gets its own fresh empty document, as AddRow does, and the menu is
                // disposed after it returns.
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else
            {
                // Any menu UID with this prefix rebuilds the partner relations model from the
                // current form data, covering table DORBEFEN_IPR2. It is stored as the form's
                // "manager" resource, replacing any previous one.
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_BusinessPartnerRel"))
                {
                    // The document is filled from the current form before the model is built, so
                    // its BusinessPartnerRelations reflects the values currently on screen.
                    IItemProperty udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                    (udo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                    BusinessPartnerRelationsModel<IItemProperty, IBusinessPartnerRelations> relationsModel = new BusinessPartnerRelationsModel<IItemProperty, IBusinessPartnerRelations>(menuEvent.CurrentForm, ObjectTypes.ItemProperty, udo.BusinessPartnerRelations);
                    relationsModel.Initialize(new List<string>()
                        {
                            "DORBEFEN_IPR2"
                        }, null);
                    CylaLia.Core.UI.Tools.FormDataHolder.SetResource(menuEvent.CurrentForm.UniqueID, "manager", relationsModel);
                }
                // A relations menu never matches these UIDs, so it returns here after storing the
                // model.
                if (!(menuEvent.MenuUID == "1281") && !(menuEvent.MenuUID == "1282"))
                    return;
                // Uses the form stored by OnMenuClickBefore, not menuEvent.CurrentForm.
                CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "prpCodTbx");
            }
        }
    }
}
