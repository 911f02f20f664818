/*
 * Handles clicks on context and menu entries for the test property form. Before a click on menu
 * 1281 or 1282 it keeps the current form in mForm, and the after-click handler uses that stored
 * form. After a click it does one of three things: it adds or deletes a matrix row through
 * MatrixContextMenuManager, it sets up a business partner relations model, or it moves focus to
 * the tprCodTbx field of mForm. The add and delete branches return early, so the other checks
 * never run for those clicks.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    internal partial class TestPropertyContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Stores the form only for menus 1281 and 1282, because only those branches of
        /// OnMenuClickAfter read mForm; other menus leave it unchanged.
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
            ITestProperty udo;
            // Add and delete each pass a test property document from the factory to the row
            // helper, then dispose the context menu and return.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.TestProperty) as ITestProperty;
                MatrixContextMenuManager.AddRow(menuEvent, udo);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                return;
            }
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.TestProperty) as ITestProperty;
                MatrixContextMenuManager.DeleteRow(menuEvent, udo);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                return;
            }
            // Fills a document from the form's current contents and passes its
            // BusinessPartnerRelations to the model, so the model works on the values shown in the
            // form rather than on stored data.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_BusinessPartnerRel"))
            {
                ITestProperty tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.TestProperty) as ITestProperty;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                UI.Events.Custom.BusinessPartnerRelations.BusinessPartnerRelationsModel<ITestProperty, API.Documents.BusinessPartnerRelations.IBusinessPartnerRelations> model =
                    new UI.Events.Custom.BusinessPartnerRelations.BusinessPartnerRelationsModel<ITestProperty, API.Documents.BusinessPartnerRelations.IBusinessPartnerRelations>(menuEvent.CurrentForm, API.Core.ObjectTypes.TestProperty, tempUdo.BusinessPartnerRelations);
                // Initializes the model with one entry, DORBEFEN_TPR2.
                model.Initialize(new System.Collections.Generic.List<string>() { "DORBEFEN_TPR2" });
                // Keeps the model in FormDataHolder under the form's UniqueID and the key
                // "manager".
                Core.UI.Tools.FormDataHolder.SetResource(menuEvent.CurrentForm.UniqueID, "manager", model);
            }
            else if (menuEvent.MenuUID == "1281")
            {
                // Menus 1281 and 1282 do the same thing: they put focus on tprCodTbx in the form
                // stored before the click.
                API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "tprCodTbx");
            }
            else if (menuEvent.MenuUID == "1282")
            {
                API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "tprCodTbx");
            }
        }
    }
}
