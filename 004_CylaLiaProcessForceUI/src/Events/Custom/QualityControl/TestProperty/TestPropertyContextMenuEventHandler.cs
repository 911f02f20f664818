/*
 * Handles menu clicks on the test property form. Before a click on menu "1281" or "1282" it saves
 * the current form in mForm, and after that click it puts focus on the "tprCodTbx" field of that
 * form. Matrix context-menu Add and Delete clicks add or remove a row through a new, empty test
 * property document, then dispose the context menu. Menus whose UID starts with
 * "DORBEFEN_BusinessPartnerRel" read the form into a document and build a business partner
 * relations model, which is stored per form under the key "manager".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    internal class TestPropertyContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Only the form is saved here; the matching branch in OnMenuClickAfter depends on this
        /// having run first for the same click.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The tests run in this order and only the first match is used, so a matrix Add or
            // Delete event is never also handled by the prefix or fixed-UID branches below.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // The factory is called with an empty key, and the "as" cast passes null to AddRow
                // if the created object is not an ITestProperty.
                MatrixContextMenuManager.AddRow(menuEvent,
                    API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        API.Core.ObjectTypes.QualityControl_TestProperty) as ITestProperty);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                     MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent,
                    API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        API.Core.ObjectTypes.QualityControl_TestProperty) as ITestProperty);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            } 
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_BusinessPartnerRel"))
            {
                // Loading from the form first makes BusinessPartnerRelations reflect the values
                // now on screen, not stored data.
                var testPropertyDocument =
                            API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                                API.Core.ObjectTypes.QualityControl_TestProperty) as ITestProperty;
                (testPropertyDocument as API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

                var model = new BusinessPartnerRelationsModel<ITestProperty, IBusinessPartnerRelations>(menuEvent.CurrentForm, API.Core.ObjectTypes.QualityControl_TestProperty,
                    testPropertyDocument.BusinessPartnerRelations);
                
                // The model is initialized with the single entry "DORBEFEN_TPR2" and null as its
                // second argument.
                model.Initialize(new System.Collections.Generic.List<string> { "DORBEFEN_TPR2" }, null);                
                // Keyed by the form's UniqueID, so each open test property form keeps its own
                // model under "manager".
                FormDataHolder.SetResource(menuEvent.CurrentForm.UniqueID, "manager", model);
            } 
            else if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses mForm, saved by OnMenuClickBefore, rather than the event's current form.
                API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "tprCodTbx");
            }
        }
    }
}
