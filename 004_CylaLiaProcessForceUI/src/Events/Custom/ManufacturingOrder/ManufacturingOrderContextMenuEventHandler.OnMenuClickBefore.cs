/*
 * Runs before the client handles a menu click on a manufacturing order form and decides what
 * happens from the clicked menu id. Standard menu ids reset the form's menu state or switch it to
 * view-only series. Custom ids open the costed order form, refresh planned costs, prepare an
 * inventory adjustment, create stock transfers, edit or report substitutes, and open quality
 * control test lists. Most branches build a ManufacturingOrder model with UdoFactoryClass, fill it
 * from the open form or by key, work on it, and release the COM form reference in a finally block.
 * The adjustment branch stores the order, its linked documents and a backflush flag in fields, and
 * fills AdjustDocumentDetails for later steps.
 */
#region Imports

using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Actions.CreateAdjustment;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Queries.SystemQueries;
using CylaLia.ProcessForce.API.Tools.ManufacturingOrderTools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Forms.Custom.SubstituteReport;

using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Queries;

#endregion Imports

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Each menu branch below is a separate if on the menu id, so execution falls through them
        /// in turn. An early return ends the whole method. To cancel the client's own handling of
        /// the click, a branch calls SetBubbleEvent(false); the BubbleEvent parameter is not
        /// written anywhere.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // For menu "1282", only the form's menu status is reset before the click continues.
            if (menuEvent.MenuUID == "1282")
            {
                var oForm = menuEvent.CurrentForm;
                try
                {
                    oForm.ResetMenuStatus();
                }
                finally
                {
                    // Released in finally so the COM reference is freed even when ResetMenuStatus
                    // throws.
                    Memory.ReleaseComObject(oForm);
                }
            }

            // For menu "1281", the model's form-mode change runs first. Then the Series combo box
            // is limited to the view series of the DORBEFEN_ManufacOrd object.
            if (menuEvent.MenuUID == "1281")
            {
                var oForm = menuEvent.CurrentForm;
                // Freezing stops the form from repainting while its controls change. The finally
                // block unfreezes it again even when a step fails.
                oForm.Freeze(true);
                try
                {
                    CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder.FormModeChange(oForm);

                    // Select only View Series
                    (oForm.Items.Item("Series").Specific as ComboBox).ValidValues
                        .LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_View);
                }
                finally
                {
                    oForm.Freeze(false);
                    Memory.ReleaseComObject(oForm);
                }
            }

            // Opens the costed manufacturing order form for the order shown on the current form.
            if (menuEvent.MenuUID.Equals("DORBEFEN_M_OPER_PLCOPERDTLS"))
            {
                var oForm = menuEvent.CurrentForm;

                try
                {
                    oForm.Freeze(true);

                    // The model is filled from the form's current fields, so it reflects what is
                    // on screen, not a fresh database read.
                    CylaLia.ProcessForce.API.Documents.ManufacturingOrder.IManufacturingOrder documentModel = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
                    (documentModel as UIUDOBean).LoadFromForm(oForm);

                    // The costed form opens only when the loaded document has a positive DocEntry.
                    // Otherwise the branch does nothing, and no message is shown.
                    if (documentModel.DocEntry > 0)
                    {
                        var form = FormDispatcher.Dispatch("DORBEFEN_CostedMor").LoadForm();

                        // Retrieve runs before Load, so the data manager has fetched this order's
                        // data before it fills the newly loaded form.
                        var dataManager = new CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data.DataManager("", documentModel.DocEntry);
                        dataManager.Retrieve();
                        dataManager.Load(form);
                    }
                }
                catch (Exception e)
                {
                    // The error is shown on the status bar and registered. The exception is not
                    // rethrown, so the rest of the method and the click still go ahead.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_CostedMorCouldNotBeOpenedError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    oForm.Freeze(false);
                    Memory.ReleaseComObject(oForm);
                }
            }

            if (menuEvent.MenuUID == "DORBEFEN_MOR_RefreshMorPlannedCosts")
            {
                // The Yes/No box has button 2 ("No") as its default. The return value is the
                // 1-based number of the pressed button.
                int buttonPressed = ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_Mor_DoYouWantToRefreshPlannedCosts"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"));

                // Only "Yes" (button 1) refreshes. "No" leaves the form unchanged and the click
                // continues.
                if (buttonPressed == 1)
                {
                    var oForm = menuEvent.CurrentForm;
                    try
                    {
                        oForm.Freeze(true);
                        CylaLia.ProcessForce.API.Documents.ManufacturingOrder.IManufacturingOrder documentModel = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
                        var isChanged = false;
                        string currentOpDesc = "";
                        string currentOpId = "";
                        string currentOpDetailsStatus = "";
                        // The four ref locals are filled from the form before the model rewrites
                        // it. They are passed unchanged to LoadCurrentOperationsData after
                        // LoadToForm, so this pair brackets the reload of the form.
                        SaveCurrentOperationsData(oForm, ref isChanged, ref currentOpDesc, ref currentOpId, ref currentOpDetailsStatus);

                        (documentModel as UIUDOBean).LoadFromForm(oForm);

                        var itemCodeOpList = new List<Tuple<string, string>>();
                        // The out parameter replaces the list created above. Each returned tuple
                        // is an item and operation pair that gets its own warning.
                        documentModel.RefreshPlannedCosts(out itemCodeOpList);

                        foreach (var tuple in itemCodeOpList)
                        {
                            var errMessage = Translation.GetTranslatedMessage("Costing_Restoration_Required_ForItem", tuple.Item1, tuple.Item2);
                            // Each pair is shown as a short warning on the status bar, one SetText
                            // call per tuple.
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(errMessage, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                        }

                        (documentModel as UIUDOBean).LoadToForm(oForm);
                        // Runs after LoadToForm, so the values saved before the reload are written
                        // back onto the rebuilt form.
                        LoadCurrentOperationsData(oForm, isChanged, currentOpDesc, currentOpId, currentOpDetailsStatus);
                        // The form's values have been rewritten by code. Switching OK mode to
                        // update mode lets the user save the refreshed planned costs. Other modes
                        // are left as they are.
                        if (oForm.Mode == BoFormMode.fm_OK_MODE)
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        oForm.Freeze(false);
                        Memory.ReleaseComObject(oForm);
                    }
                }
            }

            // All five ids load the order by the docEntry shown on the form into the
            // manufacturingOrderDocEntry and manufacturingOrderUdo fields. Only the inventory
            // adjustment id does more work here.
            if (menuEvent.MenuUID == "DORBEFEN_forProd" ||
                menuEvent.MenuUID == "DORBEFEN_fromProd" ||
                menuEvent.MenuUID == "DORBEFEN_fromProdCoproduct" ||
                menuEvent.MenuUID == "DORBEFEN_fromProdScrap" ||
                menuEvent.MenuUID == "DORBEFEN_InvAdj")
            {
                try
                {
                    var oForm = menuEvent.CurrentForm;

                    // The key is read as the edit box's text and passed to GetByKey as a string.
                    manufacturingOrderDocEntry = ((EditText)oForm.Items.Item("docEntry").Specific).Value;

                    manufacturingOrderUdo = UdoFactoryClass.CreateDocument(
                        string.Empty,
                        ObjectTypes.ManufacturingOrder) as CylaLia.ProcessForce.API.Documents.ManufacturingOrder.IManufacturingOrder;

                    // The return value of GetByKey is not checked.
                    manufacturingOrderUdo.GetByKey(manufacturingOrderDocEntry);

                    if (menuEvent.MenuUID.Equals("DORBEFEN_InvAdj"))
                    {
                        var elementForm = menuEvent.CurrentForm;

                        // The linked documents are kept in a field together with the loaded order.
                        linkedDocuments = DocumentsTools.GetLinkedDocumentsCollection(string.Empty, manufacturingOrderUdo.DocEntry);
                        // All three series flags are cleared first. After this, only the journal
                        // queries below decide which document series the adjustment will ask for.
                        AdjustDocumentDetails.seriesForIssueForProduction = false;
                        AdjustDocumentDetails.seriesForReceiptFromProduction = false;
                        AdjustDocumentDetails.seriesForJournalEntries = false;

                        var row = RightClickMenuInfo.Instance.Row;
                        var documentsMatrix = (elementForm.Items.Item("Documents").Specific as SAPbouiCOM.Matrix);
                        if (!int.TryParse(documentsMatrix.GetCellSpecific("noCol", row).Value.ToString(), out row)) return;
                        var documentRow = ManufacturingOrderForm.GetDocumentsLine(elementForm, row);

                        // If any cost-by-type journal rows exist for this document line, the flag
                        // for type "30" is set.
                        var rs = this.GetJournalData_CostsByTypeJE(documentRow);
                        if (rs.RecordCount > 0)
                        {
                            this.SetSeriesFlagForAdjustment("30");
                        }

                        // The first recordset is released before rs is reassigned to the second
                        // query's result.
                        rs.CleanMemory();
                        rs = this.GetJournalData_OperTypes(documentRow);
                        // Each returned operation type sets its own series flag. If the operation
                        // backflushes, it also sets the flag for "30".
                        if (rs.RecordCount > 0)
                        {
                            int operationEntry = documentRow.OperationEntry;
                            rs.MoveFirst();
                            while (!rs.EoF)
                            {
                                string operType = Convert.ToString(rs.Fields.Item("U_OperType").Value);
                                // The backflush field is overwritten on every row, so after the
                                // loop it holds the value from the last row.
                                backflush = this.HasBackflush(operationEntry, operType);

                                if (backflush)
                                {
                                    this.SetSeriesFlagForAdjustment("30");
                                }

                                this.SetSeriesFlagForAdjustment(operType);
                                rs.MoveNext();
                            }
                        }

                        // The recordset released here is the one from the second query. The first
                        // recordset was released above.
                        rs.CleanMemory();

                        // The journal memo and the document memo both take the order's DocNum from
                        // the model loaded by key.
                        AdjustDocumentDetails.JrnlMemo = Translation.GetTranslatedMessage("DORBEFEN_AdjJournalMemo", manufacturingOrderUdo.DocNum);
                        AdjustDocumentDetails.DocMemo = Translation.GetTranslatedMessage("DORBEFEN_AdjJDocumentMemo", manufacturingOrderUdo.DocNum);
                        // Here button 1 ("Yes") is the default. Any other answer cancels the click
                        // through SetBubbleEvent(false) and stops the method. The memos and flags
                        // set above stay in AdjustDocumentDetails.
                        if (ConnectionHolder.Application.MessageBox(
                                Translation.GetTranslatedMessage("DORBEFEN_CHOOSESERIESFORDOCUMNTS")
                                , 1, Translation.GetTranslatedMessage("Yes")
                                , Translation.GetTranslatedMessage("No")
                                , string.Empty
                            ) != 1)
                        {
                            SetBubbleEvent(false);
                            return;
                        }
                    }
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    throw e;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            // The four transfer menus pair off. The Draft ids pass true as the second argument and
            // the others pass false. The "All" ids call CreateStockTransferAll instead of
            // CreateStockTransfer.
            if (menuEvent.MenuUID == "TransferComponents")
            {
                CreateStockTransfer(menuEvent, false);
            }

            if (menuEvent.MenuUID == "TransferAllComponents")
            {
                CreateStockTransferAll(menuEvent, false);
            }

            if (menuEvent.MenuUID == "TransferComponentsDraft")
            {
                CreateStockTransfer(menuEvent, true);
            }

            if (menuEvent.MenuUID == "TransferAllComponentsDraft")
            {
                CreateStockTransferAll(menuEvent, true);
            }

            // Opens the substitute master data for the right-clicked component line. If needed, it
            // first creates that substitute, its revision, or a BOM configuration that ties it to
            // this order's product and revision.
            if (menuEvent.MenuUID == ManufacturingOrderContextMenuInitializer.EditSubstitutesMenuId)
            {
                var oForm = menuEvent.CurrentForm;

                try
                {
                    var formUid = oForm.UniqueID;
                    // The form's unique ID must have a stored matrix name and row in
                    // SubstitutesRowNumbers. Without one there is no line to work on, and the
                    // method returns.
                    if (!ManufacturingOrderContextMenuInitializer.SubstitutesRowNumbers.ContainsKey(formUid))
                    { return; }

                    CylaLia.ProcessForce.API.Documents.ManufacturingOrder.IManufacturingOrder documentModel = UdoFactoryClass
                        .CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);

                    (documentModel as UIUDOBean).LoadFromForm(oForm);
                    // Item1 names the matrix ("Items", "CoProducts" or "Scraps") and Item2 is the
                    // row number passed to SetCurrentLine.
                    var gridInfo = ManufacturingOrderContextMenuInitializer.SubstitutesRowNumbers[oForm.UniqueID];
                    string matrixField = gridInfo.Item1;
                    int rowNumber = gridInfo.Item2;
                    // The order header's item and revision become U_BomCode and U_BomRevCode of
                    // any configuration written below.
                    string itemCode = documentModel.U_ItemCode;
                    string revision = documentModel.U_Revision;

                    string itemCodeEditSubstitutesData = "";
                    string itemRevisionEditSubstitutesData = "";
                    // A matrix name outside the three cases leaves both strings empty. The
                    // substitute lookup and create steps below then run with an empty code.
                    switch (matrixField)
                    {
                        case "Items":
                            documentModel.Items.SetCurrentLine(rowNumber);
                            itemCodeEditSubstitutesData = documentModel.Items.U_ItemCode;
                            itemRevisionEditSubstitutesData = documentModel.Items.U_Revision;
                            break;

                        case "CoProducts":
                            documentModel.Coproducts.SetCurrentLine(rowNumber);
                            itemCodeEditSubstitutesData = documentModel.Coproducts.U_ItemCode;
                            itemRevisionEditSubstitutesData = documentModel.Coproducts.U_Revision;
                            break;

                        case "Scraps":
                            documentModel.Scraps.SetCurrentLine(rowNumber);
                            itemCodeEditSubstitutesData = documentModel.Scraps.U_ItemCode;
                            itemRevisionEditSubstitutesData = documentModel.Scraps.U_Revision;
                            break;
                    }

                    var substituteModel = (CylaLia.ProcessForce.API.Documents.Inventory
                        .Substitute.ISubstitute)UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);

                    // If a substitute entry already exists for the component, it is loaded and
                    // updated. Otherwise a new substitute document is added.
                    if (SubstituteEntryExists(itemCodeEditSubstitutesData))
                    {
                        //Load Document
                        if (substituteModel.GetByKey(itemCodeEditSubstitutesData) != 0)
                        { return; }

                        bool revisionExists = false;
                        string lineNo = "";
                        // The loop scans every revision line. If several lines carry the wanted
                        // revision, lineNo ends up holding the U_LineNum of the last one.
                        for (int i = 0; i < substituteModel.Revisions.Count; i++)
                        {
                            substituteModel.Revisions.SetCurrentLine(i);
                            if (substituteModel.Revisions.U_Revision == itemRevisionEditSubstitutesData)
                            {
                                revisionExists = true;
                                lineNo = substituteModel.Revisions.U_LineNum.ToString();
                            }
                        }

                        if (revisionExists)
                        {
                            //check if boms exists for this revision
                            bool substituteExists = false;

                            // A configuration matches only when all four fields agree: parent
                            // line, parent revision, the order's item and the order's revision.
                            // For example, lineNo "2", revision "B", item "FG1" and revision "A"
                            // must all be equal on one row.
                            for (int i = 0; i < substituteModel.BomConfigurations.Count; i++)
                            {
                                substituteModel.BomConfigurations.SetCurrentLine(i);
                                if (substituteModel.BomConfigurations.U_ParentLineNo == lineNo
                                    && substituteModel.BomConfigurations.U_ParentRevCode == itemRevisionEditSubstitutesData
                                    && substituteModel.BomConfigurations.U_BomCode == itemCode
                                    && substituteModel.BomConfigurations.U_BomRevCode == revision
                                    )
                                {
                                    substituteExists = true;
                                }
                            }

                            // An existing match needs no change, so the substitute form is opened
                            // straight away.
                            if (substituteExists)
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_Substitute", itemCodeEditSubstitutesData, ObjectTypes.Substitute, false);
                            }
                            else
                            {
                                //add conf for that element

                                //check if last row is empty
                                substituteModel.BomConfigurations.SetCurrentLine(substituteModel.BomConfigurations.Count - 1);
                                // The last configuration line is reused when it is empty. A new
                                // line is added only when the last one is already filled.
                                if (((CylaLia.ProcessForce.API.Documents.Inventory.Substitute.SubstituteBomConfiguration)substituteModel.BomConfigurations).IsRowFilled())
                                {
                                    substituteModel.BomConfigurations.Add();
                                }

                                //create new
                                substituteModel.BomConfigurations.U_ParentLineNo = lineNo;
                                substituteModel.BomConfigurations.U_ParentRevCode = itemRevisionEditSubstitutesData;
                                substituteModel.BomConfigurations.U_BomCode = itemCode;
                                substituteModel.BomConfigurations.U_BomRevCode = revision;
                                // New configurations start with ratio 1 and copy the order's
                                // remarks.
                                substituteModel.BomConfigurations.U_Ratio = 1;
                                substituteModel.BomConfigurations.U_BomRemarks = documentModel.U_Remarks;

                                //udpate Document
                                var r = substituteModel.Update();

                                // A non-zero result from Update stops the branch without opening
                                // the form and without a message from this code.
                                if (r != 0)
                                {
                                    return;
                                }
                                FormOpener.OpenMasterDataForm("DORBEFEN_Substitute", itemCodeEditSubstitutesData, ObjectTypes.Substitute, false);
                            }
                        }
                        else
                        {
                            // add revision and conf for it
                            substituteModel.Revisions.SetCurrentLine(substituteModel.Revisions.Count - 1);
                            // A filled last line keeps its revision; the new one goes on a new line.
                            if (!string.IsNullOrEmpty(substituteModel.Revisions.U_Revision))
                            {
                                substituteModel.Revisions.Add();
                            }
                            // U_LineNum is read from the line being filled, after any Add above.
                            // The configuration below refers to this number as its parent line.
                            int newProductRevision = substituteModel.Revisions.U_LineNum;
                            substituteModel.Revisions.U_Revision = itemRevisionEditSubstitutesData;
                            substituteModel.Revisions.U_IsDefault = YesNoType.No;
                            substituteModel.Revisions.U_Ratio = 1;
                            // After the new revision is filled in, one more revision line is
                            // appended before the configuration is written.
                            substituteModel.Revisions.Add();

                            // The same rule as for an existing revision applies: reuse an empty
                            // last configuration line, otherwise add one.
                            substituteModel.BomConfigurations.SetCurrentLine(substituteModel.BomConfigurations.Count - 1);

                            if (((CylaLia.ProcessForce.API.Documents.Inventory.Substitute.SubstituteBomConfiguration)substituteModel.BomConfigurations).IsRowFilled())
                            {
                                substituteModel.BomConfigurations.Add();
                            }

                            // The parent line is the number of the revision created above, so the
                            // new configuration is tied to that revision.
                            substituteModel.BomConfigurations.U_ParentLineNo = newProductRevision.ToString();
                            substituteModel.BomConfigurations.U_ParentRevCode = itemRevisionEditSubstitutesData;
                            substituteModel.BomConfigurations.U_BomCode = itemCode;
                            substituteModel.BomConfigurations.U_BomRevCode = revision;
                            substituteModel.BomConfigurations.U_Ratio = 1;
                            substituteModel.BomConfigurations.U_BomRemarks = documentModel.U_Remarks;

                            //udpate Document
                            var r = substituteModel.Update();

                            if (r != 0)
                            {
                                return;
                            }
                            FormOpener.OpenMasterDataForm("DORBEFEN_Substitute", itemCodeEditSubstitutesData, ObjectTypes.Substitute, false);
                        }
                    }
                    else
                    {
                        //add new one for that Item with Revision and conf 

                        //create new Document
                        substituteModel.Code = itemCodeEditSubstitutesData;

                        // A new substitute is filled on its last revision line without the
                        // emptiness check used for existing documents.
                        substituteModel.Revisions.SetCurrentLine(substituteModel.Revisions.Count - 1);

                        substituteModel.Revisions.U_Revision = itemRevisionEditSubstitutesData;
                        // The line number is read after the revision is set. It becomes the
                        // configuration's U_ParentLineNo below.
                        int newProductRevision = substituteModel.Revisions.U_LineNum;
                        substituteModel.Revisions.U_IsDefault = YesNoType.No;
                        substituteModel.Revisions.U_Ratio = 1;
                        substituteModel.Revisions.Add();

                        substituteModel.BomConfigurations.SetCurrentLine(substituteModel.BomConfigurations.Count - 1);

                        if (((CylaLia.ProcessForce.API.Documents.Inventory.Substitute.SubstituteBomConfiguration)substituteModel.BomConfigurations).IsRowFilled())
                        {
                            substituteModel.BomConfigurations.Add();
                        }

                        substituteModel.BomConfigurations.U_ParentLineNo = newProductRevision.ToString();
                        substituteModel.BomConfigurations.U_ParentRevCode = itemRevisionEditSubstitutesData;
                        substituteModel.BomConfigurations.U_BomCode = itemCode;
                        substituteModel.BomConfigurations.U_BomRevCode = revision;
                        substituteModel.BomConfigurations.U_Ratio = 1;
                        substituteModel.BomConfigurations.U_BomRemarks = documentModel.U_Remarks;

                        //add Document
                        var r = substituteModel.Add();

                        if (r != 0)
                        {
                            return;
                        }

                        // The new substitute is read back by its code, and the form opens only
                        // when that read returns 0.
                        r = substituteModel.GetByKey(itemCodeEditSubstitutesData);

                        if(r == 0)
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_Substitute", itemCodeEditSubstitutesData, ObjectTypes.Substitute, false);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(oForm);
                }
            }

            // Builds a substitute report for the right-clicked component line and shows it in the
            // DORBEFEN_SubRep form.
            if (menuEvent.MenuUID == ManufacturingOrderContextMenuInitializer.SubstitutesReportMenuId)
            {
                var oForm = menuEvent.CurrentForm;

                try
                {
                    var formUid = oForm.UniqueID;
                    if (!ManufacturingOrderContextMenuInitializer.SubstitutesRowNumbers.ContainsKey(formUid))
                    { return; }

                    CylaLia.ProcessForce.API.Documents.ManufacturingOrder.IManufacturingOrder documentModel = UdoFactoryClass
                        .CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);

                    (documentModel as UIUDOBean).LoadFromForm(oForm);
                    var gridInfo = ManufacturingOrderContextMenuInitializer.SubstitutesRowNumbers[oForm.UniqueID];
                    string fieldName = gridInfo.Item1;
                    int rowNumber = gridInfo.Item2;

                    // moProductsLineNum holds the order's DocEntry and is passed to the query
                    // under that name.
                    int moProductsLineNum = documentModel.DocEntry;
                    string productItemCode = documentModel.U_ItemCode;
                    string productRevision = documentModel.U_Revision;

                    int productLineNumber = -1;
                    string itemCode = "";
                    string revision = "";
                    string revisionCode = "";
                    // The component type starts at the enum's zero value, and only the three
                    // switch cases replace it.
                    ManufacturingComponentType manufacturingComponentType = 0;

                    switch (fieldName)
                    {
                        case "Items":
                            documentModel.Items.SetCurrentLine(rowNumber);
                            productLineNumber = documentModel.Items.U_LineNum;
                            itemCode = documentModel.Items.U_ItemCode;
                            revision = documentModel.Items.U_Revision;
                            // revisionCode takes the line's U_WhsCode value. It is passed to the
                            // query and shown in the message as such.
                            revisionCode = documentModel.Items.U_WhsCode;
                            manufacturingComponentType = ManufacturingComponentType.Item;
                            break;

                        case "CoProducts":
                            documentModel.Coproducts.SetCurrentLine(rowNumber);
                            productLineNumber = documentModel.Coproducts.U_LineNum;
                            itemCode = documentModel.Coproducts.U_ItemCode;
                            revision = documentModel.Coproducts.U_Revision;
                            revisionCode = documentModel.Coproducts.U_WhsCode;
                            manufacturingComponentType = ManufacturingComponentType.Coproduct;
                            break;

                        case "Scraps":
                            documentModel.Scraps.SetCurrentLine(rowNumber);
                            productLineNumber = documentModel.Scraps.U_LineNum;
                            itemCode = documentModel.Scraps.U_ItemCode;
                            revision = documentModel.Scraps.U_Revision;
                            revisionCode = documentModel.Scraps.U_WhsCode;
                            manufacturingComponentType = ManufacturingComponentType.Scrap;
                            break;
                    }

                    // Without a component type, no report is built.
                    if (manufacturingComponentType == ManufacturingComponentType.None)
                    { return; }

                    BaseSystemQueries systemQueries = new BaseSystemQueries();

                    // The query uses the company date from ConnectionHolder. The using block
                    // releases the recordset even on an early return.
                    using (var recordset = systemQueries.GetSubstituteItemsForReport(string.Empty,
                        itemCode, revision, productItemCode, productRevision, ConnectionHolder.GetCompanyDate(),
                        moProductsLineNum, manufacturingComponentType, productLineNumber, revisionCode))
                    {
                        var numberOfRows = recordset.RecordCount;
                        // With no rows, a status message names the item, revision and
                        // revisionCode, and no report form is opened.
                        if (numberOfRows == 0)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_ThereAreNoSubstitutesDefinedForTheItem", itemCode,
                                revision, revisionCode);
                            return;
                        }

                        var substituteReportRows = new List<SubstituteReportRow>(numberOfRows);
                        int noCol = 0;
                        // The loop runs RecordCount times and moves the cursor after each row.
                        // RowNo counts from 1, so three rows get 1, 2 and 3.
                        for (int i = 0; i < numberOfRows; i++)
                        {
                            noCol++;
                            string substituteCode = recordset.Fields.Item("SubstituteCode").Value;
                            string substituteName = recordset.Fields.Item("SubstituteName").Value;
                            string substituteRevision = recordset.Fields.Item("SubstituteRevCode").Value;
                            DateTime dateFrom = recordset.Fields.Item("ValidFrom").Value;
                            DateTime dateTo = recordset.Fields.Item("ValidTo").Value;
                            double ratio = recordset.Fields.Item("Ratio").Value;
                            double inStock = recordset.Fields.Item("InStock").Value;
                            double required = recordset.Fields.Item("RequiredQuantity").Value;
                            string remarks = recordset.Fields.Item("Remarks").Value;

                            var substituteReportRow = new SubstituteReportRow();

                            substituteReportRow.RowNo = noCol;
                            substituteReportRow.SubstituteCode = substituteCode;
                            substituteReportRow.SubstituteName = substituteName;
                            substituteReportRow.SubstituteRevisionCode = substituteRevision;
                            substituteReportRow.ValidFrom = dateFrom;
                            substituteReportRow.ValidTo = dateTo;
                            substituteReportRow.Ratio = ratio;
                            substituteReportRow.InStock = inStock;
                            substituteReportRow.RequiredQuantity = required;
                            substituteReportRow.Remarks = remarks;

                            substituteReportRows.Add(substituteReportRow);
                            recordset.MoveNext();
                        }

                        // The report form is frozen while it is filled and unfrozen in finally.
                        // SetInformation fills the header before LoadData adds the rows.
                        var form = FormDispatcher.Dispatch("DORBEFEN_SubRep").LoadForm();
                        try
                        {
                            form.Freeze(true);

                            SubstituteReportForm.SetInformation(form, itemCode, revision, revisionCode, productItemCode, productRevision);
                            SubstituteReportForm.LoadData(form, substituteReportRows);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(oForm);
                }
            }

            // The prefix checks form one else-if chain, and their order matters:
            // "DORBEFEN_MOR_CreateQCTOper" and "DORBEFEN_MOR_CreateQCTRawMaterial" both start with
            // "DORBEFEN_MOR_CreateQCT". If the shorter prefix were tested first, it would catch them
            // and open the finished-goods ("MNFG") list instead. Keep longer prefixes above the
            // shorter ones they extend.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_MOR_CreateQCTOper"))
            {
                // The three Create branches pass the same
                // ManufacturingOrderForm.QualityControlData by ref, together with a code for the
                // list they open.
                QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref Forms.Custom.ManufacturingOrder.ManufacturingOrderForm.QualityControlData
                    , "MO");
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_MOR_CreateQCTRawMaterial"))
            {
                QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref Forms.Custom.ManufacturingOrder.ManufacturingOrderForm.QualityControlData
                    , "MNRM");
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_MOR_CreateQCT"))
            {
                QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref Forms.Custom.ManufacturingOrder.ManufacturingOrderForm.QualityControlData
                    , "MNFG");
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_MOR_OpenQCTestMOR"))
            {
                // "DORBEFEN_MOR_OpenQCTestMOR", "...Operation" and "...RawMaterial" must all be
                // tested before the bare "DORBEFEN_MOR_OpenQCTest" prefix below, which would
                // otherwise match every one of them.
                QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "MN");
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_MOR_OpenQCTestOperation"))
            {
                // The two Open branches differ only in the code passed: "MO" for this prefix and
                // "MNRM" for the next.
                QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "MO");
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_MOR_OpenQCTestRawMaterial"))
            {
                QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "MNRM");
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_MOR_OpenQCTest"))
            {
                // This is the fallback for any other menu id starting with "DORBEFEN_MOR_OpenQCTest".
                // It opens existing finished-goods tests.
                QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "MNFG");
            }
        }
    }
}
