/*
 * Handles context-menu clicks on test protocol forms. OnMenuClickBefore stores the current form in
 * mForm for menu UIDs 1281 and 1282. OnMenuClickAfter later reads mForm for the same UIDs to focus
 * the code text box, so the before-click call must run first. The after-click handler also
 * duplicates the form under a new code, adds or deletes matrix rows, or builds a business partner
 * relations model for a clicked properties row.
 */
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    [EnableEvent("DORBEFEN_TestPrcl")]
    class TestProtocolContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        /// <summary>
        /// Only stores the form, so OnMenuClickAfter can reuse it for the same menu UIDs.
        /// </summary>
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }

        }

        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "testPrMn")
            {
                // The form data is duplicated first, then read into a document so that only the
                // code is changed before the document is written back.
                FormDataDuplicator.Duplicate(menuEvent.CurrentForm);
                var testPrcl = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_TestPrcl) as ITestProtocol;
                testPrcl.LoadFromForm(menuEvent.CurrentForm);
                // A code of 49 characters or fewer gets "_" appended. A longer code has its last
                // character replaced, so a 50-character code stays 50 characters long.
                if (testPrcl.U_TestPrclCode.Length <= 49)
                    testPrcl.U_TestPrclCode = string.Format("{0}{1}", testPrcl.U_TestPrclCode, "_");
                else
                    testPrcl.U_TestPrclCode = string.Format("{0}{1}", testPrcl.U_TestPrclCode.Substring(0, testPrcl.U_TestPrclCode.Length - 1), "_");
                testPrcl.LoadToForm(menuEvent.CurrentForm);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // A fresh empty document is passed in, and the manager works on the matrix row in
                // the event.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_TestPrcl) as ITestProtocol);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_TestPrcl) as ITestProtocol);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (menuEvent.MenuUID.Contains("tprPrpMtx") || menuEvent.MenuUID.Contains("tprIPrMtx"))
            {
                // The properties matrix and the item properties matrix both reach this point. Only
                // menu UIDs that start with the business partner relations prefix build a manager.
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_BusinessPartnerRel"))
                {
                    var testPrcl = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_TestPrcl) as ITestProtocol;
                    testPrcl.LoadFromForm(menuEvent.CurrentForm);
                    var lineNumber = CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.GetRowNumberMenuEvent(menuEvent);
                    // Zero means no row was resolved. Returning here also skips the focus step at
                    // the end.
                    if (lineNumber == 0) return;
                    BusinessPartnerRelationsThirdLevelModel<ITestProtocol, IBusinessPartnerRelationsThridLevel> manager = null;
                    if (menuEvent.MenuUID.Contains("tprPrpMtx"))
                    {
                        // The row number from the event counts from one, while SetCurrentLine
                        // counts from zero, so row 3 selects line index 2.
                        testPrcl.Properties.SetCurrentLine(lineNumber - 1);
                        manager = new BusinessPartnerRelationsThirdLevelModel<ITestProtocol, IBusinessPartnerRelationsThridLevel>(menuEvent.CurrentForm, API.Core.ObjectTypes.DORBEFEN_TestPrcl, testPrcl.PropertiesBusinessPartnerRelations, testPrcl.Properties.U_LineNum);
                        manager.Initialize(new List<string>() { "DORBEFEN_TCL8" }, null);
                    }
                    else
                    {
                        testPrcl.ItemProperties.SetCurrentLine(lineNumber - 1);
                        manager = new BusinessPartnerRelationsThirdLevelModel<ITestProtocol, IBusinessPartnerRelationsThridLevel>(menuEvent.CurrentForm, API.Core.ObjectTypes.DORBEFEN_TestPrcl, testPrcl.ItemPropertiesBusinessPartnerRelations, testPrcl.ItemProperties.U_LineNum);
                        manager.Initialize(new List<string>() { "DORBEFEN_TCL7" }, null);
                    }
                    // The manager is kept per form under the key "manager" so later handlers can
                    // look it up by the form's UniqueID.
                    FormDataHolder.SetResource(menuEvent.CurrentForm.UniqueID, "manager", manager);
                }
            }

            // Runs after any branch above, unless the branch returned early, and uses the form
            // stored by OnMenuClickBefore.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "tprCodTbx");
            }

        }
    }
}
