/*
 * Handles context-menu clicks on a test protocol template form. Before menus 1281 or 1282 run, it
 * stores the current form in mForm. After a click it can add or delete a matrix row, attach a
 * business-partner-relations model to the selected line, or duplicate the form with a changed
 * template code. Each branch gets a new, empty template document from the UDO factory. The
 * template code field can be focused only if OnMenuClickBefore has already stored the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.UI.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent("DORBEFEN_TestTempl")]
    class TestProtocolTemplateContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Only stores the form for menus 1281 and 1282, so OnMenuClickAfter can later reach it
        /// through mForm.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281"
                    || menuEvent.MenuUID == "1282")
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
                // The event type is computed once per test, so a Delete click computes it twice.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // The new, empty template document is handed to AddRow together with the
                    // event; the event itself is not changed here.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oTestProtocolTemplate) as ITestProtocolTemplate);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oTestProtocolTemplate) as ITestProtocolTemplate);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (menuEvent.MenuUID.StartsWith("DORBEFEN_BusinessPartnerRel"))
                {
                    // The template is filled from the form so that its Properties lines and
                    // BusinessPartnerRelations match what the user sees.
                    ITestProtocolTemplate testProtocolTemplate = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oTestProtocolTemplate) as ITestProtocolTemplate;
                    testProtocolTemplate.LoadFromForm(menuEvent.CurrentForm);

                    int lineNumber = BusinessPartnerRelationsForm.GetRowNumberMenuEvent(menuEvent);
                    // A row number of 0 means no row is selected. Returning here also skips the
                    // focus step at the end.
                    if (lineNumber == 0)
                        return;

                    // Converts the 1-based row number to a 0-based line index, so row 3 selects
                    // line index 2.
                    testProtocolTemplate.Properties.SetCurrentLine(lineNumber - 1);

                    // The model is tied to this form and to the U_LineNum of the line just
                    // selected, which is why SetCurrentLine must come first.
                    BusinessPartnerRelationsThirdLevelModel<ITestProtocolTemplate, IBusinessPartnerRelationsThridLevel> manager = new BusinessPartnerRelationsThirdLevelModel<ITestProtocolTemplate, IBusinessPartnerRelationsThridLevel>(menuEvent.CurrentForm, API.Core.ObjectTypes.oTestProtocolTemplate, testProtocolTemplate.BusinessPartnerRelations, testProtocolTemplate.Properties.U_LineNum);
                    manager.Initialize(new List<string> { "DORBEFEN_TPT2" }, null);
                    // The model is stored under "manager" with the form's UniqueID as key, so
                    // later code can look it up for this form.
                    Core.UI.Tools.FormDataHolder.SetResource(menuEvent.CurrentForm.UniqueID, "manager", manager);
                }
                else if (menuEvent.MenuUID == "_duplicate")
                {
                    // Any exception raised while duplicating is passed on to the outer handler.
                    try
                    {
                        // The form is duplicated first, so LoadFromForm then reads the copied
                        // values, not the original record.
                        FormDataDuplicator.Duplicate(menuEvent.CurrentForm);
                        ITestProtocolTemplate testProtocolTemplate = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oTestProtocolTemplate) as ITestProtocolTemplate;
                        testProtocolTemplate.LoadFromForm(menuEvent.CurrentForm);
                        // Codes of 19 characters or fewer get an underscore appended ("ABC"
                        // becomes "ABC_"). Longer codes have their last non-underscore character replaced
                        // by an underscore, so a 20-character code stays 20 characters long.
                        if (testProtocolTemplate.U_TemplateCode.Length <= 19)
                            testProtocolTemplate.U_TemplateCode = string.Format("{0}{1}", testProtocolTemplate.U_TemplateCode, "_");
                        else
                        {
                            int lastIndex = testProtocolTemplate.U_TemplateCode.TrimEnd('_').Length - 1;
                            // A code made only of underscores trims to length 0, which gives -1
                            // here, so the code is left as it is.
                            if (lastIndex >= 0)
                                testProtocolTemplate.U_TemplateCode = string.Format("{0}{1}{2}", testProtocolTemplate.U_TemplateCode.Substring(0, lastIndex), "_", testProtocolTemplate.U_TemplateCode.Substring(lastIndex + 1));
                        }
                        // Writes the changed code back to the duplicated form.
                        testProtocolTemplate.LoadToForm(menuEvent.CurrentForm);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                if (menuEvent.MenuUID == "1281"
                    || menuEvent.MenuUID == "1282")
                {
                    // Uses the form stored in OnMenuClickBefore, not menuEvent.CurrentForm.
                    FormTools.SetFocusOnEditTextItem(mForm, "tmpCodTbx");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
