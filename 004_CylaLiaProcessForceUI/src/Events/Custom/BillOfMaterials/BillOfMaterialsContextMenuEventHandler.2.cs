/*
 * Handles context-menu clicks on the bill-of-materials form, branching on the menu's MenuUID.
 * Before a click it opens the costed bill of materials, opens or creates a costs comparison, adds
 * the current BOM to a component's substitute record, or builds a substitutes report. After a
 * click it adds or deletes matrix rows and handles the duplicate, open-technology and copy menus.
 * Both substitute actions need a matrix UID and row number that
 * BillOfMaterialsContextMenuInitializer.SubstitutesRowNumbers stores under the form's UniqueID;
 * without that entry they do nothing. Private query helpers look up existing costs-comparison and
 * substitute records, and every branch releases the form COM objects it took in a finally block.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.API.Queries.SystemQueries;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.UI.Forms.Custom.SubstituteReport;
using Bean_Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Inventory.ItemGroups;
using CylaLia.ProcessForce.CostAccounting.CostCalculation.Locators;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OBOMCode")]
    public class BillOfMaterialsContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public BillOfMaterialsContextMenuEventHandler() : base() { }

        /// <summary>
        /// Runs before the click is processed. The branches form an if/else-if chain, so at most
        /// one runs per click, and any other MenuUID falls through with no effect.
        /// </summary>
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            #region DORBEFEN_BOM_ActionCostedBOM "CostedBillOfMaterials"

            if (menuEvent.MenuUID == "DORBEFEN_CostedBOM")
            {
                // Each link of the data-source chain is held in its own variable so that the
                // finally block can release every COM wrapper, not only the last one.
                Form oForm = menuEvent.CurrentForm;
                DataSource ds = oForm.DataSources;
                DBDataSources dbds = ds.DBDataSources;
                DBDataSource dbds_Source = dbds.Item("@DORBEFEN_OBOM");
                try
                {

                    // When dynamic costing is on, the data layer must report Connected and must
                    // hand out a connection. That connection is opened only as a test and is
                    // closed again straight away. Any failure shows the configuration messages and
                    // stops before the costed BOM opens.
                    if (DynamicCostingDataManager.IsDynamicCostingEnabled())
                        try
                        {
                            // This is the only check that also shows the
                            // data-layer-not-initialized message, so the user sees three messages
                            // instead of two.
                            if (CylaLia.Core.DI.Database.DataLayer.GetLayerState() != DataLayerState.Connected)
                            {
                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                                return;
                            }

                            var conn = CylaLia.Core.DI.Database.DataLayer.GetConnection();
                            try
                            {
                                if (conn == null)
                                {
                                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");

                                    return;
                                }

                            }
                            finally
                            {
                                // The test connection is closed and disposed even on the early
                                // return above, so the check holds no connection open.
                                if (conn != null) { conn.Close(); conn.Dispose(); }
                            }


                        }
                        catch
                        {
                            // The catch takes any exception from the check, including one thrown
                            // while closing the connection, and turns it into the same two
                            // status-bar messages.
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                            return;
                        }


                    // The header Code is read from row 0 and trimmed. An empty code leaves the
                    // menu with no effect and shows no message.
                    string code = dbds_Source.GetValue("Code", 0).Trim();

                    if (string.IsNullOrEmpty(code))
                        return;

                    // The third argument is the same "000" literal that GetCostsCompareCode and
                    // the new costs comparison use as their cost category code.
                    CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui.CostedBillOfMaterialsGuiManager cls =
                        new CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui.CostedBillOfMaterialsGuiManager(String.Empty, code, "000");
                    cls.InitializeForm();
                }
                finally
                {
                    // COM wrappers are released in the reverse order of how they were obtained:
                    // the data source, the collection, the DataSources object, then the form.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbds_Source);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                }
            }
            #endregion DORBEFEN_BOM_ActionCostedBOM

            #region DORBEFEN_BOM_ActionCompareCosts "CompareCosts"

            else if (menuEvent.MenuUID == "DORBEFEN_CostCompare")
            {
                Form oForm = menuEvent.CurrentForm;
                DataSource ds = oForm.DataSources;
                DBDataSources dbds = ds.DBDataSources;
                DBDataSource dbds_Source = dbds.Item("@DORBEFEN_OBOM");
                try
                {
                    // A comparison is identified by the BOM header's item code and revision, with
                    // both values trimmed.
                    string itemCode = dbds_Source.GetValue("U_ItemCode", 0).Trim();
                    string revCode = dbds_Source.GetValue("U_Revision", 0).Trim();

                    // Both values are required. If either is missing, an informational message is
                    // shown and no comparison is looked up or created.
                    if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(revCode))
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_BOM_CostsCompareNoItemOrRevisionCode");
                        return;
                    }

                    // An empty result from the lookup means no comparison exists yet for this
                    // item, revision and cost category "000", so one is created below.
                    string code = GetCostsCompareCode(itemCode, revCode);
                    Form frmCostsComparison;

                    if (string.IsNullOrEmpty(code))
                    {
                        // The new document is added with no Code set here. After a successful Add
                        // (return value 0), the lookup is run again to learn which Code the stored
                        // record has.
                        ICostsComparison newCostsComparison = UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.dOCMP);
                        newCostsComparison.U_ItemCode = itemCode;
                        newCostsComparison.U_RevisionCode = revCode;
                        newCostsComparison.U_CostCategoryCode = "000";

                        if (newCostsComparison.Add() == 0)
                        {
                            code = GetCostsCompareCode(itemCode, revCode);
                            if (string.IsNullOrEmpty(code))
                            {
                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_BOM_CostsComparisonFormCouldNotBeLoaded");
                                return;
                            }

                            // The form is opened first and a fresh document is loaded from it.
                            // SetBatchSizeMatrix then gets both, so the matrix is built from the
                            // stored comparison as the form shows it.
                            frmCostsComparison = FormOpener.OpenMasterDataForm("DORBEFEN_OCMP", code, CylaLia.ProcessForce.API.Core.ObjectTypes.dOCMP, false);
                            ICostsComparison costsComparison = UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.dOCMP);
                            costsComparison.LoadFromForm(frmCostsComparison);
                            CostsComparisonDataEventHandler.SetBatchSizeMatrix(frmCostsComparison, costsComparison);
                            return;
                        }

                        // Reached only when Add returns a non-zero result. No form is opened in
                        // that case.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_BOM_CostsComparisonFormCouldNotBeLoaded");
                        return;
                    }

                    // This branch handles an existing comparison and repeats the open, load and
                    // batch-size steps of the create branch.
                    frmCostsComparison = FormOpener.OpenMasterDataForm("DORBEFEN_OCMP", code, CylaLia.ProcessForce.API.Core.ObjectTypes.dOCMP, false);
                    ICostsComparison costsComparison1 = UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.dOCMP);
                    costsComparison1.LoadFromForm(frmCostsComparison);
                    CostsComparisonDataEventHandler.SetBatchSizeMatrix(frmCostsComparison, costsComparison1);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbds_Source);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                }
            }
            #endregion DORBEFEN_BOM_ActionCompareCosts

            #region DORBEFEN_BOM_ActionSubstitutesEdit "EditSubstitute"

            else if (menuEvent.MenuUID == BillOfMaterialsContextMenuInitializer.EditSubstitutesMenuId)
            {

                Form frm = menuEvent.CurrentForm;

                try
                {
                    string UID = frm.UniqueID;
                    // The initializer must have recorded the clicked matrix and row under this
                    // form's UniqueID. If it has not, the menu does nothing.
                    if (!BillOfMaterialsContextMenuInitializer.SubstitutesRowNumbers.ContainsKey(UID))
                        return;

                    // The BOM is read from the form's current values, not from the database, so
                    // lines shown on screen count even before they are saved.
                    IBillOfMaterial bom = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.dOBOM);
                    bom.LoadFromForm(frm);
                    Tuple<string, int> parameters = BillOfMaterialsContextMenuInitializer.SubstitutesRowNumbers[frm.UniqueID];
                    string matrixUID = parameters.Item1;
                    int rowNo = parameters.Item2;
                    int docEntry = bom.DocEntry;
                    string bomItemCode = bom.U_ItemCode;
                    string bomItemRev = bom.U_Revision;

                    string itemCode = "";
                    string itemRevCode = "";
                    string whsCode = "";
                    API.Enumerators.ManufacturingComponentType componentType = API.Enumerators.ManufacturingComponentType.mc_Undefiend;

                    // Only the Items, CoProducts and Scraps matrices are handled. For any other
                    // UID the component type stays mc_Undefiend and the method returns at the
                    // check below.
                    switch (matrixUID)
                    {
                        case ("Items"):
                            bom.Items.SetCurrentLine(rowNo);
                            int lineNumItems = bom.Items.U_LineNum;
                            itemCode = bom.Items.U_ItemCode;
                            itemRevCode = bom.Items.U_Revision;
                            whsCode = bom.Items.U_WhsCode;
                            componentType = API.Enumerators.ManufacturingComponentType.mc_Materials;
                            break;
                        case ("CoProducts"):
                            bom.CoProducts.SetCurrentLine(rowNo);
                            int lineNumCoProds = bom.CoProducts.U_LineNum;
                            itemCode = bom.CoProducts.U_ItemCode;
                            itemRevCode = bom.CoProducts.U_Revision;
                            whsCode = bom.CoProducts.U_WhsCode;
                            componentType = API.Enumerators.ManufacturingComponentType.mc_CoProducts;
                            break;
                        case ("Scraps"):
                            bom.Scraps.SetCurrentLine(rowNo);
                            int lineNumScraps = bom.Scraps.U_LineNum;
                            itemCode = bom.Scraps.U_ItemCode;
                            itemRevCode = bom.Scraps.U_Revision;
                            whsCode = bom.Scraps.U_WhsCode;
                            componentType = API.Enumerators.ManufacturingComponentType.mc_Scrap;
                            break;
                    }

                    if (componentType == API.Enumerators.ManufacturingComponentType.mc_Undefiend)
                        return;

                    // A single empty substitute document serves both paths: it is loaded by key
                    // when a record exists, or filled in and added as a new record otherwise.
                    API.Documents.Inventory.Substitute.ISubstitute substitute = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.dOSIT);

                    // Substitute records are keyed by the component's item code. That is why the
                    // new record below sets Code to itemCode and why GetByKey uses the same value.
                    if (SubstituteEntryExists(itemCode))
                    {
                        // GetByKey returns 0 on success. On any other result the branch ends
                        // without changes and without opening a form.
                        if (substitute.GetByKey(itemCode) == 0)
                        {
                            bool revExists = false;
                            string revLineNo = "";
                            // The loop does not stop at the first match. If two revision lines
                            // carry the same revision, the U_LineNum of the later one ends up in
                            // revLineNo; for example, matches at line numbers 1 and 3 give "3".
                            for (int i = 0, count = substitute.Revisions.Count; i < count; i++)
                            {
                                substitute.Revisions.SetCurrentLine(i);
                                if (substitute.Revisions.U_Revision == itemRevCode)
                                {
                                    revExists = true;
                                    revLineNo = substitute.Revisions.U_LineNum.ToString();
                                }
                            }

                            if (revExists == true)
                            {
                                // A configuration counts as present only when all four keys match:
                                // the parent revision line number, the revision code, the BOM code
                                // and the BOM revision.
                                bool BomConfigExists = false;
                                for (int i = 0, count = substitute.BomConfigurations.Count; i < count; i++)
                                {
                                    substitute.BomConfigurations.SetCurrentLine(i);

                                    if (substitute.BomConfigurations.U_ParentLineNo == revLineNo &&
                                        substitute.BomConfigurations.U_ParentRevCode == itemRevCode &&
                                        substitute.BomConfigurations.U_BomCode == bomItemCode &&
                                        substitute.BomConfigurations.U_BomRevCode == bomItemRev)
                                    {
                                        BomConfigExists = true;
                                    }

                                }
                                if (BomConfigExists == false)
                                {
                                    // The last configuration line is reused while it is still
                                    // empty, and a new line is added only when it is already
                                    // filled. This keeps a trailing blank line from being left
                                    // behind.
                                    substitute.BomConfigurations.SetCurrentLine(substitute.BomConfigurations.Count - 1);
                                    if (((substitute.BomConfigurations as SubstituteBomConfiguration)).IsRowFilled())
                                    {
                                        substitute.BomConfigurations.Add();
                                    }
                                    substitute.BomConfigurations.U_ParentLineNo = revLineNo;
                                    substitute.BomConfigurations.U_ParentRevCode = itemRevCode;
                                    substitute.BomConfigurations.U_BomCode = bomItemCode;
                                    substitute.BomConfigurations.U_BomRevCode = bomItemRev;
                                    // New links start with ratio 1 and take the BOM header
                                    // remarks.
                                    substitute.BomConfigurations.U_Ratio = 1;
                                    substitute.BomConfigurations.U_BomRemarks = bom.U_Remarks;
                                    // A failed Update returns without opening the substitute form,
                                    // so the user sees no result.
                                    if (substitute.Update() != 0)
                                        return;
                                }

                            }
                            else
                            {
                                // The revision is written to the last revision line, or to a new
                                // line when that one is already filled, and its
                                // U_LineNum is read first. That way the new configuration line
                                // refers to exactly this revision line through U_ParentLineNo.
                                substitute.Revisions.SetCurrentLine(substitute.Revisions.Count - 1);
                                if (!string.IsNullOrEmpty(substitute.Revisions.U_Revision))
                                {
                                    substitute.Revisions.Add();
                                }
                                int lineNo = substitute.Revisions.U_LineNum;
                                substitute.Revisions.U_Revision = itemRevCode;
                                substitute.Revisions.U_IsDefault = CylaLia.ProcessForce.API.Enumerators.YesNoType.yt_No;
                                substitute.Revisions.U_Ratio = 1;
                                substitute.Revisions.Add();
                                substitute.BomConfigurations.SetCurrentLine(substitute.BomConfigurations.Count - 1);
                                if (((substitute.BomConfigurations as SubstituteBomConfiguration)).IsRowFilled())
                                {
                                    substitute.BomConfigurations.Add();
                                }
                                substitute.BomConfigurations.U_ParentLineNo = lineNo.ToString();
                                substitute.BomConfigurations.U_ParentRevCode = itemRevCode;
                                substitute.BomConfigurations.U_BomCode = bomItemCode;
                                substitute.BomConfigurations.U_BomRevCode = bomItemRev;
                                substitute.BomConfigurations.U_Ratio = 1;
                                substitute.BomConfigurations.U_BomRemarks = bom.U_Remarks;

                                if (substitute.Update() != 0)
                                    return;
                            }

                            // This line is reached when the configuration already existed or the
                            // update succeeded, and it opens the substitute record for the
                            // component item.
                            FormOpener.OpenMasterDataForm("DORBEFEN_Substitute", itemCode, API.Core.ObjectTypes.dOSIT, false);
                            return;
                        }
                    }
                    else
                    {
                        // New record path: the component's item code becomes the key, followed by
                        // one revision line and one BOM configuration line that points at it.
                        substitute.Code = itemCode;

                        substitute.Revisions.SetCurrentLine(substitute.Revisions.Count - 1);
                        substitute.Revisions.U_Revision = itemRevCode;
                        // The line number is read from the revision line being filled, so
                        // U_ParentLineNo below links the configuration to exactly this line.
                        int lineNo = substitute.Revisions.U_LineNum;
                        substitute.Revisions.U_IsDefault = CylaLia.ProcessForce.API.Enumerators.YesNoType.yt_No;
                        substitute.Revisions.U_Ratio = 1;

                        substitute.Revisions.Add();

                        substitute.BomConfigurations.SetCurrentLine(substitute.BomConfigurations.Count - 1);
                        if (((substitute.BomConfigurations as SubstituteBomConfiguration)).IsRowFilled())
                        {
                            substitute.BomConfigurations.Add();
                        }
                        substitute.BomConfigurations.U_ParentLineNo = lineNo.ToString();
                        substitute.BomConfigurations.U_ParentRevCode = itemRevCode;
                        substitute.BomConfigurations.U_BomCode = bomItemCode;
                        substitute.BomConfigurations.U_BomRevCode = bomItemRev;
                        substitute.BomConfigurations.U_Ratio = 1;
                        substitute.BomConfigurations.U_BomRemarks = bom.U_Remarks;

                        // Add returns 0 on success. On any other result the method returns and no
                        // form is opened.
                        if (substitute.Add() != 0)
                            return;

                        // The record is read back by key before the form opens. The form is opened
                        // only if that read succeeds.
                        if (substitute.GetByKey(itemCode) == 0)
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_Substitute", itemCode, API.Core.ObjectTypes.dOSIT, false);
                        }
                    }


                }
                finally
                {
                    // Only the form is released here. The BOM and substitute documents are not
                    // passed to ReleaseComObject.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm);
                }
            }
            #endregion DORBEFEN_BOM_ActionSubstitutesEdit

            #region DORBEFEN_BOM_ActionSubstitutesReport "SubstitutesReport"

            else if (menuEvent.MenuUID == BillOfMaterialsContextMenuInitializer.SubstitutesReportMenuId)
            {

                Form frm = menuEvent.CurrentForm;

                try
                {
                    string UID = frm.UniqueID;
                    if (!BillOfMaterialsContextMenuInitializer.SubstitutesRowNumbers.ContainsKey(UID))
                        return;

                    IBillOfMaterial bom = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.dOBOM);
                    bom.LoadFromForm(frm);
                    Tuple<string, int> parameters = BillOfMaterialsContextMenuInitializer.SubstitutesRowNumbers[frm.UniqueID];
                    string matrixUID = parameters.Item1;
                    int rowNo = parameters.Item2;
                    int docEntry = bom.DocEntry;
                    string bomItemCode = bom.U_ItemCode;
                    string bomItemRev = bom.U_Revision;

                    // lineNum starts at -1 and is overwritten only when one of the three matrices
                    // matches. Any other UID returns at the check below before the query runs.
                    int lineNum = -1;
                    string itemCode = "";
                    string itemRevCode = "";
                    string whsCode = "";
                    API.Enumerators.ManufacturingComponentType componentType = API.Enumerators.ManufacturingComponentType.mc_Undefiend;

                    switch (matrixUID)
                    {
                        case ("Items"):
                            bom.Items.SetCurrentLine(rowNo);
                            lineNum = bom.Items.U_LineNum;
                            itemCode = bom.Items.U_ItemCode;
                            itemRevCode = bom.Items.U_Revision;
                            whsCode = bom.Items.U_WhsCode;
                            componentType = API.Enumerators.ManufacturingComponentType.mc_Materials;
                            break;
                        case ("CoProducts"):
                            bom.CoProducts.SetCurrentLine(rowNo);
                            lineNum = bom.CoProducts.U_LineNum;
                            itemCode = bom.CoProducts.U_ItemCode;
                            itemRevCode = bom.CoProducts.U_Revision;
                            whsCode = bom.CoProducts.U_WhsCode;
                            componentType = API.Enumerators.ManufacturingComponentType.mc_CoProducts;
                            break;
                        case ("Scraps"):
                            bom.Scraps.SetCurrentLine(rowNo);
                            lineNum = bom.Scraps.U_LineNum;
                            itemCode = bom.Scraps.U_ItemCode;
                            itemRevCode = bom.Scraps.U_Revision;
                            whsCode = bom.Scraps.U_WhsCode;
                            componentType = API.Enumerators.ManufacturingComponentType.mc_Scrap;
                            break;
                    }

                    if (componentType == API.Enumerators.ManufacturingComponentType.mc_Undefiend)
                        return;

                    // The company's current date is passed to the query as the date at which
                    // substitute validity is checked.
                    DateTime revDate = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate();

                    // The query is filtered by component item and revision, parent BOM and
                    // revision, BOM DocEntry, component type, line number and warehouse. The using
                    // block disposes the recordset on every exit, including the early return.
                    using (CylaLia.Core.DI.Database.CTRecordset rs = new BaseSystemQueries().GetSubstituteItemsForReport(string.Empty, itemCode, itemRevCode, bomItemCode, bomItemRev, revDate, docEntry, componentType, lineNum, whsCode))
                    {
                        int recordCount = rs.RecordCount;

                        // If there are no substitutes, an informational message is shown with the
                        // item code, revision and warehouse as its three arguments, and no report
                        // form is opened.
                        if (recordCount == 0)
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ThereAreNoSubstitutesDefinedForTheItem", new object[] { itemCode, itemRevCode, whsCode });
                            return;
                        }

                        // The capacity of 1 is only an initial size; the list grows as rows are
                        // added.
                        List<SubstituteReportRow> data = new List<SubstituteReportRow>(1);
                        int rowNum = 0;

                        // The loop runs RecordCount times and calls MoveNext after reading each
                        // row. RowNo counts from 1, so the third record becomes row 3.
                        for (int i = 0; i < recordCount; i++)
                        {
                            rowNum = rowNum + 1;
                            string substituteCode = rs.Fields.Item("SubstituteCode").Value;
                            string substituteName = rs.Fields.Item("SubstituteName").Value;
                            string substituteRevCode = rs.Fields.Item("SubstituteRevCode").Value;
                            DateTime validFrom = rs.Fields.Item("ValidFrom").Value;
                            DateTime validTo = rs.Fields.Item("ValidTo").Value;
                            double ratio = rs.Fields.Item("Ratio").Value;
                            double inStock = rs.Fields.Item("InStock").Value;
                            double requiredQty = rs.Fields.Item("RequiredQuantity").Value;
                            string remarks = rs.Fields.Item("Remarks").Value;

                            SubstituteReportRow newRow = new SubstituteReportRow();
                            newRow.RowNo = rowNum;
                            newRow.SubstituteCode = substituteCode;
                            newRow.SubstituteName = substituteName;
                            newRow.SubstituteRevisionCode = substituteRevCode;
                            newRow.ValidFrom = validFrom;
                            newRow.ValidTo = validTo;
                            newRow.Ratio = ratio;
                            newRow.InStock = inStock;
                            newRow.RequiredQuantity = requiredQty;
                            newRow.Remarks = remarks;

                            data.Add(newRow);

                            rs.MoveNext();
                        }
                        
                        // The report form is frozen while its header and rows are filled. The
                        // finally block unfreezes it even if SetInformation or LoadData throws.
                        Form oForm = FormDispatcher.Dispatch("DORBEFEN_SubRep").LoadForm();
                        try
                        {
                            oForm.Freeze(true);
                            SubstituteReportForm.SetInformation(oForm, itemCode, itemRevCode, whsCode, bomItemCode, bomItemRev);
                            SubstituteReportForm.LoadData(oForm, data);
                        }
                        finally
                        {
                            oForm.Freeze(false);
                        }
                    }

                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm);
                }
            }
            #endregion DORBEFEN_BOM_ActionSubstitutesReport
        }

        /// <summary>
        /// Runs after the click has been processed. The matrix add and delete handling runs first
        /// for every MenuUID. The checks that follow are separate ifs, not an else-if chain.
        /// </summary>
        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            #region ContextMenu
            try
            {
                // The event type is worked out again for the delete check, so
                // GetContextMenuEventType can run twice for one click.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // A new empty BOM document is passed to the row helper. The context menu is
                    // disposed only after the row has been added or deleted.
                    MatrixContextMenuManager.AddRow(menuEvent, API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        API.Core.ObjectTypes.dOBOM) as API.Documents.BillOfMaterials.IBillOfMaterial);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        API.Core.ObjectTypes.dOBOM) as API.Documents.BillOfMaterials.IBillOfMaterial);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            catch (API.Core.UDOException e)
            {
                // Only UDOException is caught, and its message is shown as a short error on the
                // status bar. Any other exception goes up to the caller.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            #endregion

            // Duplicate: the form data is first read into a BOM document, and the item code,
            // description and revision are cleared. Menu "1282" is then activated, and the data is
            // written back into the same form.
            if (menuEvent.MenuUID == "_duplicate")
            {
                Form oForm = menuEvent.CurrentForm;
                try
                {
                    oForm.Freeze(true);

                    API.Documents.BillOfMaterials.BillOfMaterial oUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.dOBOM) as API.Documents.BillOfMaterials.BillOfMaterial;
                    // The second argument is true. The item code, description and revision are
                    // cleared afterwards, so the duplicated form has no parent item and revision.
                    oUDO.LoadFromForm(oForm, true);
                    oUDO.U_ItemCode = "";
                    oUDO.U_Description = "";
                    oUDO.U_Revision = "";

                    var f = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1282");
                    f.Activate();
                    oUDO.LoadToFormWithDuplicate(oForm);
                }
                finally
                {
                    oForm.Freeze(false);
                    // Setting the variable to null does not release the COM object;
                    // ReleaseComObject is not called in this branch.
                    oForm = null;
                }
            }

            if (menuEvent.MenuUID == "CT_OpenTechnology")
            {
                // The header Code is passed untrimmed here, unlike the costed BOM branch, and it
                // is used as the key of the form that opens.
                string code = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OBOM").GetValue("Code", 0);
                FormOpener.OpenMasterDataForm("DORBEFEN_81",
                    code, API.Core.ObjectTypes.dOBOM, false);
            }
            if (menuEvent.MenuUID == "bomCopyMn")
            {
                UI.Events.Helpers.FormDataDuplicator.Duplicate(menuEvent.CurrentForm);
            }
        }

        private string GetCostsCompareCode(string itemCode, string revCode)
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OCMP";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_ItemCode", "U_RevisionCode", "U_CostCategoryCode");

            using (CTRecordset rs = qm.ExecuteSimpleParameters(string.Empty, itemCode, revCode, "000"))
            {
                // An empty string means no match, and the caller takes that as the cue to create a
                // new comparison.
                if (rs.RecordCount == 0)
                    return "";

                // If more than one record matches, the Code comes from the row the recordset is
                // positioned on when it is returned.
                return rs.Fields.Item("Code").Value;
            }
        }

        /// <summary>
        /// Derives a grid UID from the menu ID by removing "_BOMGrdSet"; for example,
        /// "Resources_BOMGrdSet" gives "Resources". It points the form settings at that grid and
        /// sets the grid's collapse level to 1.
        /// </summary>
        private void FormSettingsChange(CylaLia.Core.UI.Events.PMenuEvent menuEvent)
        {
            Form oForm = menuEvent.CurrentForm;
            string gridUID = menuEvent.MenuUID.Replace("_BOMGrdSet", "");
            oForm.Settings.MatrixUID = gridUID;

            (oForm.Items.Item(gridUID).Specific as Grid).CollapseLevel = 1;

            // The same menu ID is converted to an integer after "_ResProp" is removed. The result
            // is stored in a local variable and not read again.
            int resourceCollapseLvl = Convert.ToInt32(menuEvent.MenuUID.Replace("_ResProp", ""));
        }

        /// <summary>
        /// Copies each source row with a non-empty, trimmed U_ItemCode into the destination at the
        /// same row index. Columns in items_To_copy keep their names. Each ItemsLeftTocopy pair
        /// maps a source column (key) to a destination column (value); for example, {"U_Qty":
        /// "U_Quantity"} copies source U_Qty into dest U_Quantity. The loop bound is Size - 1, so
        /// the record at index Size - 1 is not visited.
        /// </summary>
        private static void CopyMatrix(DBDataSource ItemsSource, DBDataSource ItemsDest, List<string> items_To_copy, Dictionary<string, string> ItemsLeftTocopy)
        {
            for (int Row = 0; Row < ItemsSource.Size - 1; Row++)
            {
                if (!string.IsNullOrEmpty(ItemsSource.GetValue("U_ItemCode", Row).Trim()))
                {
                    ItemsDest.InsertRecord(Row);
                    foreach (string s in items_To_copy)
                    {
                        ItemsDest.SetValue(s, Row, ItemsSource.GetValue(s, Row));
                    }
                    foreach (var s in ItemsLeftTocopy)
                    {
                        ItemsDest.SetValue(s.Value, Row, ItemsSource.GetValue(s.Key, Row));
                    }
                }

            }
        }

        /// <summary>
        /// Collects, in field order, the names of every field whose name begins with "U_". Fields
        /// without that prefix are left out.
        /// </summary>
        private List<string> CreateHeaders_With_U(DBDataSource source)
        {
            List<string> items = new List<string>();
            for (int field = 0; field < source.Fields.Count; field++)
            {

                if (source.Fields.Item(field).Name.StartsWith("U_"))
                {
                    items.Add(source.Fields.Item(field).Name);
                }
            }

            return items;
        }

        /// <summary>
        /// Keeps each "U_" field of the source that the destination also has, in source order. For
        /// example, source U_A, U_B, U_C and dest U_C, U_A give U_A, U_C.
        /// </summary>
        private List<string> CreateListToCopy(DBDataSource source, DBDataSource dest)
        {
            List<string> items = new List<string>();
            List<string> sourceFields = CreateHeaders_With_U(source);
            List<string> destFields = CreateHeaders_With_U(dest);

            foreach (string sourceField in sourceFields)
            {
                if (destFields.Contains(sourceField))
                {
                    items.Add(sourceField);
                }
            }
            return items;
        }

        private bool SubstituteEntryExists(string itemCode)
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OSIT";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("Code");

            using (CTRecordset rs = qm.ExecuteSimpleParameters(string.Empty, itemCode))
            {
                if (rs.RecordCount == 0)
                    return false;

                if (string.IsNullOrEmpty(rs.Fields.Item("Code").Value.ToString()))
                    return false;
                return true;
            }
        }
    }
}
