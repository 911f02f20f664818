/*
 * Reacts to menu clicks on the test protocol form. For menus 1281 and 1282, the before-click
 * handler keeps the current form in mForm, and the after-click handler later moves focus to that
 * form's "tprCodTbx" edit box. The "testPrMn" entry copies the form's data through
 * FormDataDuplicator and then marks the code as a copy. Matrix add-row and delete entries go to
 * MatrixContextMenuManager with a fresh test protocol bean. Business partner relation entries on
 * the two property matrices build a third-level relations model and store it as a form resource.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Data;
using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlPlan;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    [EnableEvent("DORBEFEN_TestPrcl")]
    class TestProtocolContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The form is captured before the menu runs so that the after-click handler can
                // focus this same form.
                mForm = menuEvent.CurrentForm;
            }
            
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "testPrMn")
            {
                // Duplication runs first, so the bean below reads the copied data, and the altered
                // code is written back over it.
                FormDataDuplicator.Duplicate(menuEvent.CurrentForm);
                var bean = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OTPR) as ITestProtocol;
                ((bean as API.Core.UIUDOBean)).LoadFromForm(menuEvent.CurrentForm);
                // Codes of up to 49 characters get "_" appended, so the result has at most 50
                // characters. Longer codes have their last character replaced instead: a
                // 50-character code stays 50 characters long and ends in "_".
                if (bean.U_TestPrclCode.Length <= 49)
                {
                    bean.U_TestPrclCode = $"{bean.U_TestPrclCode}{"_"}";
                }
                else
                {
                    bean.U_TestPrclCode = $"{bean.U_TestPrclCode.Substring(0, bean.U_TestPrclCode.Length - 1)}{"_"}";
                }
                ((bean as API.Core.UIUDOBean)).LoadToForm(menuEvent.CurrentForm);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                // The bean handed to AddRow is not loaded from the form here, and the context menu
                // is disposed once the row has been added.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OTPR) as ITestProtocol);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OTPR) as ITestProtocol);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (menuEvent.MenuUID.Contains("tprPrpMtx") || menuEvent.MenuUID.Contains("tprIPrMtx"))
            {
                // Only entries whose ID starts with the business partner relations prefix and
                // names one of the two property matrices are handled. The bean is loaded from the
                // form so that its line collections match the matrix.
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_BusinessPartnerRel"))
                {
                    var documentManager = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OTPR) as ITestProtocol;
                    ((API.Core.UIUDOBean)documentManager).LoadFromForm(menuEvent.CurrentForm);
                    int currentRow = BusinessPartnerRelationsForm.GetRowNumberMenuEvent(menuEvent);
                    // A row number of 0 ends the handler without building a model.
                    if (currentRow == 0) return;
                    BusinessPartnerRelationsThirdLevelModel<ITestProtocol, IBusinessPartnerRelationsThridLevel> manager = null;
                    if (menuEvent.MenuUID.Contains("tprPrpMtx"))
                    {
                        documentManager.Properties.SetCurrentLine(currentRow - 1);
                        manager = new BusinessPartnerRelationsThirdLevelModel<ITestProtocol, IBusinessPartnerRelationsThridLevel>(
                       menuEvent.CurrentForm, API.Core.ObjectTypes.DORBEFEN_OTPR, documentManager.PropertiesBusinessPartnerRelations, documentManager.Properties.U_LineNum);
                        manager.Initialize(new List<string>() { "DORBEFEN_TCL8" });
                    }
                    else
                    {
                        // Same as the branch above, but the line, relations list and line number
                        // come from ItemProperties, and "DORBEFEN_TCL7" is passed to Initialize.
                        documentManager.ItemProperties.SetCurrentLine(currentRow - 1);
                        manager = new BusinessPartnerRelationsThirdLevelModel<ITestProtocol, IBusinessPartnerRelationsThridLevel>(
                       menuEvent.CurrentForm, API.Core.ObjectTypes.DORBEFEN_OTPR, documentManager.ItemPropertiesBusinessPartnerRelations, documentManager.ItemProperties.U_LineNum);
                        manager.Initialize(new List<string>() { "DORBEFEN_TCL7" });
                    }
                    // Because it is keyed by the form's unique ID and "manager", the model stays
                    // reachable after this handler returns.
                    CylaLia.Core.UI.Tools.FormDataHolder.SetResource(menuEvent.CurrentForm.UniqueID, "manager", (object)manager);

                }
            }

            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form captured in OnMenuClickBefore rather than the event's current
                // form.
                FormTools.SetFocusOnEditTextItem(mForm, "tprCodTbx");
            }
        }
    }
}
