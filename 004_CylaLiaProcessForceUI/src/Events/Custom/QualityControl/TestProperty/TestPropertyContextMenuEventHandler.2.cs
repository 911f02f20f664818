/*
 * Handles menu clicks on the DORBEFEN_TestPrp form. Before a click on menu 1281 or 1282 it
 * remembers the current form in mForm, and after the click it moves focus to that form's tprCodTbx
 * field. Add-row and delete-row clicks on the matrix go to MatrixContextMenuManager with a new
 * test property document, and the context menu is then disposed. Clicks on business partner
 * relation menus load the document from the form and store a relations model for that form under
 * the key "manager". OnMenuClickBefore must run before OnMenuClickAfter, or the focus step targets
 * whatever form mForm last held.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    /// <summary>
    /// The same form type string is used by TestPropertyContextMenuInitializer, so both classes act
    /// on the same form.
    /// </summary>
    [EnableEvent("DORBEFEN_TestPrp")]
    internal class TestPropertyContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // OnMenuClickAfter reads mForm, so the form is kept here while it is still the
                    // current one for this click.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The add-row and delete-row branches each return after disposing the menu, so the
                // business partner and focus steps run only for other menus.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
                {
                    // A new empty DORBEFEN_TPR document is passed as ITestProperty; the as-cast
                    // gives null if the factory returns another type.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_TPR) as ITestProperty);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    return;
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_TPR) as ITestProperty);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    return;
                }
                // This is a prefix match, so every menu UID beginning with this text opens the
                // relations model.
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_BusinessPartnerRel"))
                {
                    // The document is filled from the current form, so its
                    // BusinessPartnerRelations match the form's data before the model is built.
                    var EnableCFLinBusinessPartner = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_TPR) as ITestProperty;
                    ((object)EnableCFLinBusinessPartner as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                    var model = new BusinessPartnerRelationsModel<ITestProperty, IBusinessPartnerRelations>(menuEvent.CurrentForm, ObjectTypes.DORBEFEN_TPR, EnableCFLinBusinessPartner.BusinessPartnerRelations);
                    model.Initialize(new System.Collections.Generic.List<string>() { "DORBEFEN_TPR2" }, null);
                    // The model is stored under the form's UniqueID with the key "manager", so
                    // later code for the same form can get it back.
                    CylaLia.Core.UI.Tools.FormDataHolder.SetResource(menuEvent.CurrentForm.UniqueID, "manager", model);
                    return;
                }
                // Only menus 1281 and 1282 reach this step, which uses the form captured in
                // OnMenuClickBefore.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                    API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "tprCodTbx");
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {}
        }

    }
}
