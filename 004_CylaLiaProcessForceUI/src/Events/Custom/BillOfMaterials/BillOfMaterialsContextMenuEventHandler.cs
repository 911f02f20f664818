/*
 * Handles context-menu clicks on a bill-of-materials form, acting before and after the platform
 * processes each click. OnMenuClickBefore compares the menu ID with each known ID in turn. It can
 * open a costed view of the BOM once the data layer is reachable, open or first create a costs
 * comparison for the header's item and revision, attach the right-clicked component to a
 * substitute record, or fill a substitute report from a query. The two substitute branches read
 * the clicked table name and row index from
 * BillOfMaterialsContextMenuInitializer.SubstitutesRowNumbers, a shared dictionary keyed by form
 * unique ID. OnMenuClickAfter handles matrix row add and delete, whole-BOM duplication, opening
 * the header code in another form, and field copying. Private helpers run single-table lookups
 * through QueryManager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.UI.Forms.Custom.SubstituteReport;
using CylaLia.Core;
using CylaLia.ProcessForce.API.Queries.SystemQueries;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
   /// <summary>
   /// Holds no fields, so every call works only from the menu event it receives and the form that
   /// event points to.
   /// </summary>
   [EnableEvent("DORBEFEN_OBOMCode")]
    public class BillOfMaterialsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Does no setup; all data is read per call from the menu event.
        /// </summary>
        public BillOfMaterialsContextMenuEventHandler()
        {
        }

        /// <summary>
        /// BubbleEvent is a plain bool that is never read or assigned here. Branches that match do
        /// their work and usually return from inside a try, so their finally blocks still run.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "DORBEFEN_CostedBOM")
            {
                // Each intermediate COM object has its own variable so that the finally block can
                // release all four, from the data source outward to the form.
                Form form = menuEvent.CurrentForm;
                DataSource ds = form.DataSources;
                DBDataSources dsSource = ds.DBDataSources;
                DBDataSource dsSourceHeader = dsSource.Item("@DORBEFEN_OBOM");
                try
                {
                    try
                    {
                        // The costed view needs the data layer; any state other than Default shows
                        // three status messages and stops before any connection is tried.
                        if (DataLayer.GetLayerState("") != DataLayerState.Default)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");

                            return;
                        }
                        // The connection is opened only to prove that one can be made, and the
                        // using block disposes it at once. A null connection shows the two
                        // configuration messages and stops.
                        using (var con = DataLayer.GetConnection())
                        {
                            if (con == null)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                return;
                            }
                        }
                    }
                    catch
                    {
                        // An exception from either the state check or the connection attempt is
                        // caught here and reported like a missing connection, so the costed view
                        // never opens after a failed check.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                        return;
                    }
                    // Row 0 of the header source holds the BOM code. It is trimmed, and a blank
                    // code opens nothing and shows no message.
                    var code = dsSourceHeader.GetValue("Code", 0).Trim();
                    if (string.IsNullOrEmpty(code))
                        return;
                    // Opens the costed view for this code with the fixed category "000", the same
                    // category that the costs comparison lookup and creation below use.
                    new Tools.CostedBillOfMaterials.Gui.CostedBillOfMaterialsGuiManager("", code, "000").InitializeForm();

                }
                finally
                {

                    // Runs on every exit from the try, including the early returns after a failed
                    // connection check.
                    Memory.ReleaseComObject(dsSourceHeader);
                    Memory.ReleaseComObject(dsSource);
                    Memory.ReleaseComObject(ds);
                    Memory.ReleaseComObject(form);
                }

            }
            if (menuEvent.MenuUID == "DORBEFEN_CostCompare")
            {
                Form form = menuEvent.CurrentForm;
                DataSource ds = form.DataSources;
                DBDataSources dsSource = ds.DBDataSources;
                DBDataSource dsSourceHeader = dsSource.Item("@DORBEFEN_OBOM");
                try
                {
                    // Item and revision both come from header row 0. If either is blank after
                    // trimming, an informational message is shown rather than an error.
                    string itemCode = dsSourceHeader.GetValue("U_ItemCode", 0).Trim();
                    string revCode = dsSourceHeader.GetValue("U_Revision", 0).Trim();

                    if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(revCode))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_BOM_CostsCompareNoItemOrRevisionCode");
                        return;
                    }

                    // Finds an existing comparison with this item, this revision and category
                    // "000"; an empty string means none exists.
                    string costsCompareCode = GetCostsCompareCode(itemCode, revCode);

                    if (string.IsNullOrEmpty(costsCompareCode))
                    {
                        // No comparison exists yet, so one is added with the same three key
                        // values. After a successful Add the code is looked up again, because the
                        // code is not read from the added document.
                        ICostsComparison costComp = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison);
                        costComp.U_ItemCode = itemCode;
                        costComp.U_RevisionCode = revCode;
                        costComp.U_CostCategoryCode = "000";
                        var result = costComp.Add();

                        // Add returns 0 on success. Any other result, or a second lookup that
                        // still finds nothing, ends with the same could-not-be-loaded error.
                        if (result == 0)
                        {
                            costsCompareCode = GetCostsCompareCode(itemCode, revCode);
                            if (string.IsNullOrEmpty(costsCompareCode))
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_BOM_CostsComparisonFormCouldNotBeLoaded");
                                return;
                            }

                            // Opens the comparison form, loads a fresh document from it, then
                            // fills the batch-size matrix from that document. LoadFromForm must
                            // come first because SetBatchSizeMatrix receives the loaded document.
                            Form costsCompareForm = FormOpener.OpenMasterDataForm("DORBEFEN_OCMP", costsCompareCode, ObjectTypes.CostsComparison);
                            ICostsComparison costsComparison = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison);
                            (costsComparison as UIUDOBean).LoadFromForm(costsCompareForm);
                            CostsComparisonDataEventHandler.SetBatchSizeMatrix(costsCompareForm, costsComparison);
                            return;
                        }
                        else
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_BOM_CostsComparisonFormCouldNotBeLoaded");
                            return;
                        }
                    }

                    // An existing comparison goes through the same open, load and matrix steps as
                    // a newly created one.
                    Form costsCompareForm1 = FormOpener.OpenMasterDataForm("DORBEFEN_OCMP", costsCompareCode, ObjectTypes.CostsComparison);
                    ICostsComparison costsComparison1 = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison);
                    (costsComparison1 as UIUDOBean).LoadFromForm(costsCompareForm1);
                    CostsComparisonDataEventHandler.SetBatchSizeMatrix(costsCompareForm1, costsComparison1);
                    return;
                }
                finally
                {
                    Memory.ReleaseComObject(dsSourceHeader);
                    Memory.ReleaseComObject(dsSource);
                    Memory.ReleaseComObject(ds);
                    Memory.ReleaseComObject(form);
                }
            }
            // Records the right-clicked component as having substitutes for this BOM. It creates
            // the substitute record, a revision line or a BOM configuration line only where
            // missing, then opens the substitute form.
            if (menuEvent.MenuUID == BillOfMaterialsContextMenuInitializer.EditSubstitutesMenuId)
            {

                var form = menuEvent.CurrentForm;
                try
                {
                    var uniqueId = form.UniqueID;
                    // The initializer stores a (table name, row index) pair for each form's unique
                    // ID. Without an entry there is no clicked row, so nothing happens.
                    if (!BillOfMaterialsContextMenuInitializer.SubstitutesRowNumbers.ContainsKey(uniqueId))
                        return;
                    // The BOM document is filled from the form itself, and its header and line
                    // values drive everything below.
                    IBillOfMaterial BOM = UdoFactoryClass.CreateDocument("", ObjectTypes.BillOfMaterials);
                    (BOM as UIUDOBean).LoadFromForm(form);
                    var rowInfo = BillOfMaterialsContextMenuInitializer.SubstitutesRowNumbers[form.UniqueID];
                    string tablename = rowInfo.Item1;
                    int rowNumber = rowInfo.Item2;
                    int otherRowNumber = -1;
                    var docEntry = BOM.DocEntry;
                    var itemCode = BOM.U_ItemCode;
                    var revCode = BOM.U_Revision;
                    string componentItemCode = "";
                    string componentRevCode = "";
                    string componentWarehouse = "";
                    ManufacturingComponentType componentType = ManufacturingComponentType.None;
                    // The stored table name picks the line collection and the row inside it. For
                    // example ("Scraps", 2) reads the scrap line at index 2. Any name other than
                    // the three cases leaves componentType at None, and the handler returns.
                    switch (tablename)
                    {
                        case "Items":
                            BOM.Items.SetCurrentLine(rowNumber);
                            otherRowNumber = BOM.Items.U_LineNum;
                            componentItemCode = BOM.Items.U_ItemCode;
                            componentRevCode = BOM.Items.U_Revision;
                            componentWarehouse = BOM.Items.U_WhsCode; 
                            componentType = ManufacturingComponentType.Item;
                            break;
                        case "CoProducts":
                            BOM.CoProducts.SetCurrentLine(rowNumber);
                            otherRowNumber = BOM.CoProducts.U_LineNum;
                            componentItemCode = BOM.CoProducts.U_ItemCode;
                            componentRevCode = BOM.CoProducts.U_Revision;
                            componentWarehouse = BOM.CoProducts.U_WhsCode;
                            componentType = ManufacturingComponentType.CoProduct;
                            break;
                        case "Scraps":
                            BOM.Scraps.SetCurrentLine(rowNumber);
                            otherRowNumber = BOM.Scraps.U_LineNum;
                            componentItemCode = BOM.Scraps.U_ItemCode;
                            componentRevCode = BOM.Scraps.U_Revision;
                            componentWarehouse = BOM.Scraps.U_WhsCode;
                            componentType = ManufacturingComponentType.Scrap;
                            break;
                    }
                    if (componentType == ManufacturingComponentType.None)
                        return;
                    // Created empty; it is filled either by GetByKey for an existing record or
                    // field by field for a new one.
                    ISubstitute substitute = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                    // Existing record: if GetByKey does not return 0, nothing is changed and no
                    // form opens.
                    if (SubstituteEntryExists(componentItemCode))
                    {
                        if (substitute.GetByKey(componentItemCode) != 0)
                            return;
                        bool revisionFound = false;
                        string revisionLine = "";
                        // The for header sets i to the revision count and counts j up to it. The
                        // loop does not break, so when the revision occurs on several lines the
                        // last match supplies revisionLine.
                        for (int i = substitute.Revisions.Count, j = 0; j < i; j++)
                        {
                            substitute.Revisions.SetCurrentLine(j);
                            if (substitute.Revisions.U_Revision == componentRevCode)
                            {
                                revisionFound = true;
                                revisionLine = substitute.Revisions.U_LineNum.ToString();
                            }
                        }
                        if(revisionFound)
                        {
                            bool configFound = false;
                            // A configuration counts as present only when all four values match:
                            // parent line number, parent revision, BOM item and BOM revision.
                            for (int i = substitute.BomConfigurations.Count, j = 0; j < i; j++)
                            {
                                substitute.BomConfigurations.SetCurrentLine(j);
                                if (substitute.BomConfigurations.U_ParentLineNo == revisionLine
                                    && substitute.BomConfigurations.U_ParentRevCode == componentRevCode
                                    && substitute.BomConfigurations.U_BomCode == itemCode
                                    && substitute.BomConfigurations.U_BomRevCode == revCode)
                                {
                                    configFound = true;                                 
                                }
                            }
                            if (!configFound)
                            {
                                // The last configuration line is reused when IsRowFilled reports
                                // it unfilled; otherwise Add appends a line, and the values below
                                // go into the current line.
                                substitute.BomConfigurations.SetCurrentLine(substitute.BomConfigurations.Count - 1);
                                if ((substitute.BomConfigurations as SubstituteBomConfiguration).IsRowFilled())
                                    substitute.BomConfigurations.Add();
                                substitute.BomConfigurations.U_ParentLineNo = revisionLine;
                                substitute.BomConfigurations.U_ParentRevCode = componentRevCode;
                                substitute.BomConfigurations.U_BomCode = itemCode;
                                substitute.BomConfigurations.U_BomRevCode = revCode;
                                // New links start with ratio 1 and copy the BOM header remarks.
                                substitute.BomConfigurations.U_Ratio = 1;
                                substitute.BomConfigurations.U_BomRemarks = BOM.U_Remarks;
                                // A non-zero Update result returns without a message and without
                                // opening the substitute form.
                                if (substitute.Update() != 0)
                                {
                                    return;
                                }
                            }

                            // Reached both when the link was just written and when it already
                            // existed, so the form opens in either case.
                            FormOpener.OpenMasterDataForm("DORBEFEN_Substitute", componentItemCode, ObjectTypes.Substitute);
                            return;
                        }
                        // Revision not found. The new revision is written into the current last
                        // revision line before Add is called on the collection. newRevLine is read
                        // from that same line so that the configuration line below can name it as
                        // its parent.
                        substitute.Revisions.SetCurrentLine(substitute.Revisions.Count - 1);
                        var newRevLine = substitute.Revisions.U_LineNum;
                        substitute.Revisions.U_Revision = componentRevCode;
                        substitute.Revisions.U_IsDefault = YesNoType.No;
                        substitute.Revisions.U_Ratio = 1;
                        substitute.Revisions.Add();
                        substitute.BomConfigurations.SetCurrentLine(substitute.BomConfigurations.Count - 1);
                        if ((substitute.BomConfigurations as SubstituteBomConfiguration).IsRowFilled())
                            substitute.BomConfigurations.Add();
                        substitute.BomConfigurations.U_ParentLineNo = newRevLine.ToString();
                        substitute.BomConfigurations.U_ParentRevCode = componentRevCode;
                        substitute.BomConfigurations.U_BomCode = itemCode;
                        substitute.BomConfigurations.U_BomRevCode = revCode;
                        substitute.BomConfigurations.U_Ratio = 1;
                        substitute.BomConfigurations.U_BomRemarks = BOM.U_Remarks;
                        // The revision and the configuration are saved together by one Update; on
                        // failure nothing opens.
                        if (substitute.Update() != 0)
                        {
                            return;
                        }


                        FormOpener.OpenMasterDataForm("DORBEFEN_Substitute", componentItemCode, ObjectTypes.Substitute);


                        return;
                    }
                    else
                    {
                        // No substitute record exists. The new one uses the component item code as
                        // its Code and gets the same revision and configuration lines as the
                        // branch above, but it is saved with Add instead of Update.
                        substitute.Code = componentItemCode;
                        substitute.Revisions.SetCurrentLine(substitute.Revisions.Count - 1);
                        var newRevLine = substitute.Revisions.U_LineNum;
                        substitute.Revisions.U_Revision = componentRevCode;
                        substitute.Revisions.U_IsDefault = YesNoType.No;
                        substitute.Revisions.U_Ratio = 1;
                        substitute.Revisions.Add();
                        substitute.BomConfigurations.SetCurrentLine(substitute.BomConfigurations.Count - 1);
                        if ((substitute.BomConfigurations as SubstituteBomConfiguration).IsRowFilled())
                            substitute.BomConfigurations.Add();
                        substitute.BomConfigurations.U_ParentLineNo = newRevLine.ToString();
                        substitute.BomConfigurations.U_ParentRevCode = componentRevCode;
                        substitute.BomConfigurations.U_BomCode = itemCode;
                        substitute.BomConfigurations.U_BomRevCode = revCode;
                        substitute.BomConfigurations.U_Ratio = 1;
                        substitute.BomConfigurations.U_BomRemarks = BOM.U_Remarks;
                        // A non-zero Add result returns silently.
                        if (substitute.Add() != 0)
                        {
                            return;
                        }

                        //Go to it's entry;
                        if (substitute.GetByKey(componentItemCode) == 0)
                        {
                            // The form opens only when the new record can be read back by the
                            // component item code.
                            FormOpener.OpenMasterDataForm("DORBEFEN_Substitute", componentItemCode, ObjectTypes.Substitute);
                        }

                    }
                }
                finally
                {
                    // The form COM object is released on every path, including the early returns
                    // above.
                    Memory.ReleaseComObject(form);
                }
            }

            // Collects substitutes for the right-clicked component from a query and shows them in
            // a newly loaded report form.
            if (menuEvent.MenuUID == BillOfMaterialsContextMenuInitializer.SubstitutesReportMenuId)
            {
                var form = menuEvent.CurrentForm;
                try
                {
                    var uniqueId = form.UniqueID;
                    if (!BillOfMaterialsContextMenuInitializer.SubstitutesRowNumbers.ContainsKey(uniqueId))
                        return;
                    IBillOfMaterial BOM = UdoFactoryClass.CreateDocument("", ObjectTypes.BillOfMaterials);
                    (BOM as UIUDOBean).LoadFromForm(form);
                    var rowInfo = BillOfMaterialsContextMenuInitializer.SubstitutesRowNumbers[form.UniqueID];
                    string tablename = rowInfo.Item1;
                    int rowNumber = rowInfo.Item2;
                    var docEntry = BOM.DocEntry;
                    var itemCode = BOM.U_ItemCode;
                    var revCode = BOM.U_Revision;
                    // The company date goes to the query along with the BOM keys, the component
                    // keys, line number, type and warehouse.
                    var date = ConnectionHolder.GetCompanyDate("");

                    int lineNumber = -1;
                    string componentItemCode = "";
                    string componentRevision = "";
                    string componentWarehouse = "";
                    ManufacturingComponentType componentType = ManufacturingComponentType.None;
                    // Same table-name dispatch as the edit branch, but here the line's U_LineNum
                    // is passed on to the query.
                    switch (tablename)
                    {
                        case "Items":
                            BOM.Items.SetCurrentLine(rowNumber);
                            lineNumber = BOM.Items.U_LineNum;
                            componentItemCode = BOM.Items.U_ItemCode;
                            componentRevision = BOM.Items.U_Revision;
                            componentWarehouse = BOM.Items.U_WhsCode;
                            componentType = ManufacturingComponentType.Item;
                            break;
                        case "CoProducts":
                            BOM.CoProducts.SetCurrentLine(rowNumber);
                            lineNumber = BOM.CoProducts.U_LineNum;
                            componentItemCode = BOM.CoProducts.U_ItemCode;
                            componentRevision = BOM.CoProducts.U_Revision;
                            componentWarehouse = BOM.CoProducts.U_WhsCode;
                            componentType = ManufacturingComponentType.CoProduct;
                            break;
                        case "Scraps":
                            BOM.Scraps.SetCurrentLine(rowNumber);
                            lineNumber = BOM.Scraps.U_LineNum;
                            componentItemCode = BOM.Scraps.U_ItemCode;
                            componentRevision = BOM.Scraps.U_Revision;
                            componentWarehouse = BOM.Scraps.U_WhsCode;
                            componentType = ManufacturingComponentType.Scrap;
                            break;
                    }

                    if (componentType == ManufacturingComponentType.None)
                        return;

                    // The recordset is disposed when the block ends, including on the early return
                    // for an empty result.
                    using (CTRecordset recordset = new BaseSystemQueries().GetSubstituteItemsForReport("", componentItemCode, componentRevision, itemCode, revCode, date, docEntry, componentType, lineNumber, componentWarehouse))
                    {
                        var recordCount = recordset.RecordCount;
                        // No rows: the message shows the component item, revision and warehouse,
                        // and no report form opens.
                        if (recordCount == 0)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_ThereAreNoSubstitutesDefinedForTheItem", componentItemCode, componentRevision, componentWarehouse);
                            return;
                        }
                        // Reads the current record, then MoveNext, once per counted record. RowNo
                        // comes from cnt, so it is 1-based: the third record gets RowNo 3.
                        var rows = new List<SubstituteReportRow>(recordCount);
                        var cnt = 0;
                        for (int i = 0; i < recordCount; i++)
                        {
                            cnt++;
                            string sCode = recordset.Fields.Item("SubstituteCode").Value;
                            string sName = recordset.Fields.Item("SubstituteName").Value;
                            string sRevCode = recordset.Fields.Item("SubstituteRevCode").Value;
                            DateTime sFrom = recordset.Fields.Item("ValidFrom").Value;
                            DateTime sTo = recordset.Fields.Item("ValidTo").Value;
                            double rat = recordset.Fields.Item("Ratio").Value;
                            double reqQ = recordset.Fields.Item("InStock").Value;
                            double inStoc = recordset.Fields.Item("RequiredQuantity").Value;
                            string remarks = recordset.Fields.Item("Remarks").Value;
                            var row = new SubstituteReportRow()
                            {
                                RowNo = cnt,
                                SubstituteCode = sCode,
                                SubstituteName = sName,
                                SubstituteRevisionCode = sRevCode,
                                ValidFrom = sFrom,
                                ValidTo = sTo,
                                Ratio = rat,
                                InStock = reqQ,
                                RequiredQuantity = inStoc,
                                Remarks = remarks
                            };
                            rows.Add(row);
                            recordset.MoveNext();
                        }

                        // The report form is frozen while its header and rows are written, and
                        // finally unfreezes it even if loading throws.
                        var reportForm = FormDispatcher.Dispatch("DORBEFEN_SubRep").LoadForm();
                        try
                        {
                            reportForm.Freeze(true);
                            SubstituteReportForm.SetInformation(reportForm, componentItemCode, componentRevision, componentWarehouse, itemCode, revCode);
                            SubstituteReportForm.LoadData(reportForm, rows);
                        }
                        finally
                        {
                            reportForm.Freeze(false);
                        }

                    }
                }
                finally
                {
                    // Released whether the report was shown, was empty or was never reached.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Operates only on Bom
        /// </summary>
        /// <param name="menuEvent"></param>
        /// <param name="BubbleEvent"></param>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Add and delete each get a fresh BOM document. A UDOException from either is shown on
            // the status bar, and the menu checks below still run.
            try
            {
                //Adding new Row
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // DisposeContextMenu runs only after AddRow returns; an exception skips it and
                    // goes to the catch.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }

                //Deleting selcted row(s)
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            catch (UDOException ex)
            {
                // Shown as a short error message with the exception text only.
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }

            //Duplicating the whole BOM
            if (menuEvent.MenuUID == "_duplicate")
            {
                // The form stays frozen for the whole duplication and is unfrozen in finally even
                // if a step throws.
                var form = menuEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as API.Documents.BillOfMaterials.BillOfMaterial;
                    bom.LoadFromForm(form, true);
                    // The copy keeps every line and header value except item code, description and
                    // revision, which the user must enter again.
                    bom.U_ItemCode = string.Empty;
                    bom.U_Description = string.Empty;
                    bom.U_Revision = string.Empty;
                    // The cleared copy stays in memory while menu "1282" is activated and is then
                    // written back into the same form object.
                    ConnectionHolder.Application.Menus.Item("1282").Activate();
                    bom.LoadToFormWithDuplicate(form);
                }
                finally
                {
                    form.Freeze(false);
                }
            }

            if (menuEvent.MenuUID == "CT_OpenTechnology")
            {
                // Reads the header code from row 0 without trimming and opens it in the
                // "DORBEFEN_81" form as a bill-of-materials object.
                string itemCode = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OBOM").GetValue("Code", 0);
                FormOpener.OpenMasterDataForm("DORBEFEN_81", itemCode, ObjectTypes.BillOfMaterials);
            }

            //Duplicating the BOM with some fields only
            if (menuEvent.MenuUID == "bomCopyMn")
            {
                // Copying is left entirely to FormDataDuplicator with the current form.
                FormDataDuplicator.Duplicate(menuEvent.CurrentForm);
            }
        }

        /// <summary>
        /// Queries the comparison table for Code, matching item, revision and category "000" in the
        /// order the where fields are set. It returns the Code of the first row in the result, or
        /// an empty string when there are none.
        /// </summary>
        private string GetCostsCompareCode(string itemCode, string revCode)
        {
            QueryManager qm = new QueryManager
            {
                SimpleTableName = "@DORBEFEN_OCMP"
            };
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_ItemCode", "U_RevisionCode", "U_CostCategoryCode");

            using (CTRecordset recordset = qm.ExecuteSimpleParameters("", itemCode, revCode, "000"))
            {
                if (recordset.RecordCount == 0)
                    return "";

                return recordset.Fields.Item("Code").Value;
            }

        }

        /// <summary>
        /// Strips "_BOMGrdSet" from the menu ID to get a matrix ID, points the form settings at
        /// that matrix and collapses the grid with that ID to level 1.
        /// </summary>
        private void FormSettingsChange(PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            string curMatId = menuEvent.MenuUID.Replace("_BOMGrdSet", "");

            form.Settings.MatrixUID = curMatId;
            (form.Items.Item(curMatId).Specific as Grid).CollapseLevel = 1;

            // Convert.ToInt32 throws when the menu ID minus "_ResProp" is not a whole number. For
            // example "12_ResProp" gives 12.
            int mnuNmb = Convert.ToInt32(menuEvent.MenuUID.Replace("_ResProp", ""));
        }

        /// <summary>
        /// Copies rows whose U_ItemCode is not blank to the same index in the destination. Shared
        /// field names come from items_To_copy, and the dictionary maps a source field (key) to a
        /// destination field (value). The loop stops one short of Size, so with Size 5 it visits
        /// rows 0 to 3.
        /// </summary>
        private static void CopyMatrix(DBDataSource ItemsSource,
                                                                    DBDataSource ItemsDest,
                                                                    List<string> items_To_copy,
                                                                    Dictionary<string, string> ItemsLeftTocopy)
        {
            for (int i = 0; i < ItemsSource.Size - 1; i++)
            {
                if (string.IsNullOrEmpty(ItemsSource.GetValue("U_ItemCode",i).Trim()))
                    continue;
                
                // A record is inserted at index i before the values are set at that same index.
                ItemsDest.InsertRecord(i);
                foreach (var item in items_To_copy)
                {
                    ItemsDest.SetValue(item, i, ItemsSource.GetValue(item, i));
                }

                foreach (var item in ItemsLeftTocopy)
                {
                    ItemsDest.SetValue(item.Value, i, ItemsSource.GetValue(item.Key, i));
                }
            }
        }

        /// <summary>
        /// Returns every field name that starts with "U_", in field order.
        /// </summary>
        private List<string> CreateHeaders_With_U(DBDataSource source)
        {
            var list = new List<string>();
            for (int i = 0; i < source.Fields.Count; i++)
            {
                if (source.Fields.Item(i).Name.StartsWith("U_"))
                    list.Add(source.Fields.Item(i).Name);
            }
            return list;
        }

        /// <summary>
        /// Keeps the source field names that also appear in the destination, in source order; with
        /// no shared fields the list is empty.
        /// </summary>
        private List<string> CreateListToCopy(DBDataSource source, DBDataSource dest)
        {
            var items_To_copy = new List<string>();
            var SourceItems = CreateHeaders_With_U(source);
            var DestItems = CreateHeaders_With_U(dest);

            foreach (var item in SourceItems)
            {
                if (DestItems.Contains(item))
                    items_To_copy.Add(item);
            }

            return items_To_copy;
        }

        /// <summary>
        /// True only when the substitute table has a row whose Code equals itemCode and whose Code
        /// value is not empty. It decides whether the edit branch updates an existing record or
        /// adds a new one.
        /// </summary>
        private bool SubstituteEntryExists(string itemCode)
        {
            QueryManager qm = new QueryManager
            {
                SimpleTableName = "@DORBEFEN_OSIT"
            };
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("Code");

            using (CTRecordset recordset = qm.ExecuteSimpleParameters("", itemCode))
            {
                if (recordset.RecordCount == 0)
                    return false;

                if (string.IsNullOrEmpty(recordset.Fields.Item("Code").Value.ToString()))
                    return false;

                return true;
            }
        }
    }
}
