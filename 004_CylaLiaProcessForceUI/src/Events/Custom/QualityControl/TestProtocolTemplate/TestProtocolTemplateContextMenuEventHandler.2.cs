/*
 * Handles menu clicks on the test protocol template form. Before menus 1281 or 1282 run, it keeps
 * the current form in mForm. After a click, it routes the menu to one of four actions. Matrix add
 * and delete go through MatrixContextMenuManager with a new template object. Business partner
 * relation menus build a third-level relations model for the clicked row and store it as the
 * form's "manager" resource. The "_duplicate" menu copies the form and alters the template code.
 * After menus 1281 or 1282, focus moves to the template code box of the form saved beforehand.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent("DORBEFEN_TestTempl")]
    class TestProtocolTemplateContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Saved here because OnMenuClickAfter needs this form to set focus once the menu
                // has run.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // A new empty template object is passed so the matrix manager has a document of
                // the right type to add the row to.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_TestTempl) as ITestProtocolTemplate);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_TestTempl) as ITestProtocolTemplate);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_BusinessPartnerRel"))
            {
                // The template is filled from the form's current data so its property and relation
                // lines match what the user sees.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_TestTempl) as ITestProtocolTemplate;
                (udo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                var rowNr = BusinessPartnerRelationsForm.GetRowNumberMenuEvent(menuEvent);
                // A row number of 0 means no matrix row belongs to the click, so no relations
                // model is built.
                if (rowNr == 0)
                    return;
                udo.Properties.SetCurrentLine(rowNr - 1);
                var manager = new BusinessPartnerRelationsThirdLevelModel<ITestProtocolTemplate,API.Documents.BusinessPartnerRelations.IBusinessPartnerRelationsThridLevel>(menuEvent.CurrentForm, API.Core.ObjectTypes.DORBEFEN_TestTempl, udo.BusinessPartnerRelations, udo.Properties.U_LineNum);
                manager.Initialize(new List<string> { "DORBEFEN_TPT2" }, null);
                // Stored under the form's unique ID so later events on the same form can fetch
                // this model.
                CylaLia.Core.UI.Tools.FormDataHolder.SetResource(menuEvent.CurrentForm.UniqueID, "manager", manager);
            }
            else if(menuEvent.MenuUID == "_duplicate")
            {
                try
                {
                    FormDataDuplicator.Duplicate(menuEvent.CurrentForm);                
                     var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_TestTempl) as ITestProtocolTemplate;
                    (udo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                    // Codes of up to 19 characters get "_" appended, so "ABC" becomes "ABC_" and a
                    // 19-character code grows to 20. Longer codes have their last character
                    // replaced by "_", so a 20-character code stays at 20.
                    if(udo.U_TemplateCode.Length <= 19)
                    {
                        udo.U_TemplateCode = $"{udo.U_TemplateCode}{"_"}";
                    }
                    else
                    {
                        udo.U_TemplateCode = $"{udo.U_TemplateCode.Substring(0, udo.U_TemplateCode.Length - 1)}{"_"}";
                    }
                    (udo as UIUDOBean).LoadToForm(menuEvent.CurrentForm);
                }
                catch (Exception)
                {
                    throw;
                }
                
            }

            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form saved in OnMenuClickBefore, not the one on this event.
                API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "tmpCodTbx");
            }
        }
    }
}
