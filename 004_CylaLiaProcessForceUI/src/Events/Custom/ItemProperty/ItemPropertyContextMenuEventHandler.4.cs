/*
 * Reacts to menu clicks on the DORBEFEN_ItemPrp form. Before a click on menus 1281 or 1282, the
 * form is saved in mForm. After the click, those two menus move focus to the prpCodTbx field on
 * that saved form. Matrix add and delete menus change grid rows through a new item property
 * document and then dispose the context menu. Business partner relation menus load the form into a
 * document, build a relations model from it and store that model for the form.
 */
using CylaLia.Core.UI.Events;

using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    /// <summary>
    /// Handles menu clicks raised on the DORBEFEN_ItemPrp form: grid row add and delete, business
    /// partner relations, and the two menus 1281 and 1282.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Only menus 1281 and 1282 overwrite mForm, so the after-click branch for those menus
        /// focuses the form recorded here.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                mForm = menuEvent.CurrentForm;

        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Branches are tested in order, so matrix add and delete are recognised before any
            // menu UID comparison.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // An item property document with an empty key is created for each row change, and
                // the context menu is disposed only after the change.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.uoItemProperty) as IItemProperty);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.uoItemProperty) as IItemProperty);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_BusinessPartnerRel"))
            {
                // The document must be filled from the form before its BusinessPartnerRelations
                // collection is handed to the model.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.uoItemProperty) as IItemProperty;
                (udo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                var fdHelper = new BusinessPartnerRelationsModel<IItemProperty, IBusinessPartnerRelations>(menuEvent.CurrentForm, ObjectTypes.uoItemProperty, udo.BusinessPartnerRelations);
                fdHelper.Initialize(new System.Collections.Generic.List<string>() { "DORBEFEN_IPR2" }, null);
                // The model is stored under the form's UniqueID and the key "manager", so other
                // handlers for this form can look it up.
                CylaLia.Core.UI.Tools.FormDataHolder.SetResource(menuEvent.CurrentForm.UniqueID, "manager", fdHelper);

            }
            else if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                FormTools.SetFocusOnEditTextItem(mForm, "prpCodTbx");

        }
    }
}
