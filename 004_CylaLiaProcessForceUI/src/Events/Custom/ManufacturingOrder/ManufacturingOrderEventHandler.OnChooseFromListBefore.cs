/*
 * Handles choose-from-list events on the manufacturing order form before the list opens, and picks
 * what to do by the list's UID. Many branches rebuild the list's Conditions from the form's
 * current data and let the standard list open. That data comes from the order header, matrix rows,
 * grid data tables, or row numbers held per form UID in static dictionaries on
 * ManufacturingOrderContextMenuInitializer. Other branches fill the static DataSelectorForm
 * properties, open that selector instead, and cancel the event with SetBubbleEvent(false). Several
 * branches first load the form into a new manufacturing order document through LoadFromForm, so
 * header and child rows can be read as typed fields. When no UID matches, the event passes through
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Resources;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Controller;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Fabrication;
using CylaLia.ProcessForce.API.Documents.Enums;
using CylaLia.Core.DI;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Forms.Custom.DistributionRules;
using CylaLia.ProcessForce.UI.Events.Custom.ReceiptFromProduction.EventHandlers;
using CylaLia.Core.ValueTable;
using Factory = CylaLia.ProcessForce.API.Core.Factory;
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The branches are independent else-if cases on the list UID, so exactly one of them runs
        /// per event, or none. Each branch either sets conditions on the same list or replaces it
        /// with a selector.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // FUID is the form UID. It is the key into the QC row-number dictionaries, and the
            // owner form of the selector in the bin and revision branches.
            string FUID = FormUID;
            var form = itemEvent.CurrentForm;

            // CFL_Event supplies the list UID that picks the branch below and, in the property
            // word branches, the grid row.
            var Cfl = itemEvent.CFL_Event;

            if (Cfl.ChooseFromListUID == "ParentMorCfl")
            {
                // When updateClickAfterParentCflGuard is set, no selector opens, but the event is
                // still cancelled below. In that case neither the standard list nor the selector
                // appears.
                if (!updateClickAfterParentCflGuard)
                {
                    // The order is rebuilt from the form's current values, so unsaved edits to the
                    // header feed the query through DocEntry and U_ItemCode.
                    IManufacturingOrder mor = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    (mor as UIUDOBean).LoadFromForm(form);
                    // The query gets the current order's DocEntry and item code, and its SQL text
                    // becomes the selector's data table.
                    var sql = Query.TechnologyQueries.GetAvailableParentMors(mor.DocEntry, mor.U_ItemCode);

                    // With AutoCallWhenOneResult false, the selector is shown even when the query
                    // returns a single row, instead of taking that row at once.
                    DataSelectorForm.AutoCallWhenOneResult = false;

                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectionCflTitle");

                    DataSelectorForm.DataTable = sql;
                    DataSelectorForm.MultipleSelection = false;
                    DataSelectorForm.InfoMessage = string.Empty;
                    DataSelectorForm.FormUid = itemEvent.FormUID;

                    // Seven captions, one per grid column, matched to the query's columns by
                    // position.
                    DataSelectorForm.GridCaptions = new string[] {
                                    Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorDocEntry"),
                                    Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorDocNum"),
                                    Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorItemCode"),
                                    Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorQuantity"),
                                    Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorParentMorDocNum"),
                                    Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorParentMorDocEntry"),
                                    Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorStatus")
                                };

                    // The list UID is passed as the selector's type, together with the original
                    // event.
                    DataSelectorForm.OpenForm("ParentMorCfl", itemEvent);
                }
                // Cancelling keeps the standard list from opening, so only the custom selector is
                // shown.
                SetBubbleEvent(false);
            }
            
            else if (Cfl.ChooseFromListUID == "CFL_OMOR")
            {
                Conditions conds = null;
                // Each code from GetCodesForBomPhantoms becomes a NOT_EQUAL condition joined with
                // AND. For example, codes P1 and P2 give Code <> P1 AND Code <> P2, which removes
                // those codes from the list.
                conds = ChooseFromListConditionTools.AddConditions(
                    Query.TechnologyQueries.GetCodesForBomPhantoms(string.Empty).ToArray()
                    , "Code"
                    , BoConditionOperation.co_NOT_EQUAL
                    , BoConditionRelationship.cr_AND);

                // This is the before event, so conditions set here apply to the list that is about
                // to open.
                form.ChooseFromLists.Item(Cfl.ChooseFromListUID).SetConditions(conds);
            }
            else if (Cfl.ChooseFromListUID == "RtgCodeCFL")
            {
                IManufacturingOrder mor = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (mor as UIUDOBean).LoadFromForm(form);
                IProdOrderSettings settings = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProdOrderSettings) as IProdOrderSettings;
                // Without an item code no routing can be looked up, so the list is blocked and the
                // method returns.
                if (string.IsNullOrEmpty(mor.U_ItemCode))
                {
                    SetBubbleEvent(false);
                    return;
                }
                // GetAvalibleRouting supplies the routing codes for the order's item and revision.
                List<string> codes = GetAvalibleRouting(mor.U_ItemCode, mor.U_Revision);
                // With no routing codes the event is cancelled. The conditions are still built and
                // set on the list below.
                if (codes.Count == 0)
                    SetBubbleEvent(false);
                SAPbouiCOM.ChooseFromList cfl = form.ChooseFromLists.Item(Cfl.ChooseFromListUID);
                Conditions conditions;
                // Each code becomes U_RtgCode = code joined by OR. For example, R1 and R2 give
                // U_RtgCode = R1 OR U_RtgCode = R2.
                conditions = ChooseFromListConditionTools.AddOrConditions(codes.ToArray(), "U_RtgCode");
                cfl.SetConditions(conditions);
            }
            else if (Cfl.ChooseFromListUID == "RscCflC" || Cfl.ChooseFromListUID == "RscCflN")
            {
                // GetNextSelectedRow is 1-based while the DB data source is 0-based, hence the
                // minus one; with no operation row selected the list is not opened.
                int _row = ((Matrix)form.Items.Item("Operation").Specific).GetNextSelectedRow() - 1;
                if (_row < 0)
                {
                    SetBubbleEvent(false);
                    return;
                }
                // All following values come from the selected operation row of @DORBEFEN_MOR12, at
                // the 0-based index computed above.
                DBDataSource dbds = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR12");


                string baseRtgCode = dbds.GetValue("U_BaseRtgCode", _row).Trim();
                string operationCode = dbds.GetValue("U_OprCode", _row).Trim();
                string baseMorCode = dbds.GetValue("U_BaseMorCode", _row).Trim();
                // Unlike its neighbours, this value is not trimmed before Convert.ToInt32. That
                // call accepts surrounding whitespace, but throws FormatException on an empty
                // string.
                string baseRtgOprCode = dbds.GetValue("U_BaseRtgOprCode", _row);
                string baseRevCode = dbds.GetValue("U_BaseRevCode", _row).Trim();


                // Alternatives are looked up by base order, base revision, base routing operation
                // line, base routing and operation code.
                CTRecordset resources = CylaLia.ProcessForce.API.Queries.Query.TechnologyQueries.GetAlternativeResourcesGant(string.Empty,
                                                                                                                baseMorCode,
                                                                                                                baseRevCode,
                                                                                                                Convert.ToInt32(baseRtgOprCode),
                                                                                                                baseRtgCode,
                                                                                                                operationCode
                                                                                                                );
                // When no alternative resources are defined for this routing operation, the
                // resources linked to the operation code in @DORBEFEN_OPR2 are used instead.
                if (resources.RecordCount == 0)
                {
                    resources.CleanMemory();
                    // The fallback selects U_RscCode from @DORBEFEN_OPR2 where U_OprCode matches.
                    // Both recordsets therefore expose the same U_RscCode field that the loop
                    // below reads.
                    QueryManager qm = new QueryManager();
                    qm.SimpleTableName = "@DORBEFEN_OPR2";
                    qm.SetSimpleResultFields("U_RscCode");
                    qm.SetSimpleWhereFields("U_OprCode");
                    resources = qm.ExecuteSimpleParameters(string.Empty, operationCode);
                }
                List<string> alternativeResources = new List<string>();
                // The cursor is moved to the first record before reading, whichever of the two
                // queries produced the recordset.
                resources.MoveFirst();
                while (!resources.EoF)
                {
                    // Codes are trimmed, so padded values from the database still compare equal to
                    // the codes used in later conditions.
                    alternativeResources.Add(resources.Fields.Item("U_RscCode").Value.Trim());
                    resources.MoveNext();
                }
                resources.CleanMemory();
                // selectedResources keeps only the candidate codes that @DORBEFEN_ORSC lists with
                // U_Activity "A".
                List<string> selectedResources = new List<string>();
                QueryManager qmanager = new QueryManager();
                qmanager.SimpleTableName = "@DORBEFEN_ORSC";
                qmanager.SetSimpleWhereFields("U_Activity", "U_RscCode");
                qmanager.SetSimpleResultFields("U_RscCode");
                // Where fields pair with the values in order: U_Activity gets "A", and U_RscCode
                // gets the list built from the candidates by GenerateSqlInStatment.
                using (var alternativeResults = qmanager.ExecuteSimpleParameters("", "A", QueryManager.GenerateSqlInStatment(alternativeResources)))
                {
                    for (int i = 0; i < alternativeResults.RecordCount; i++)
                    {
                        // Column 0 is the only result field, U_RscCode.
                        selectedResources.Add(alternativeResults.Fields.Item(0).Value.ToString());
                        alternativeResults.MoveNext();
                    }
                }
                // Surviving codes are OR-joined on U_RscCode. For example, candidates R1, R2 and
                // R3, of which only R1 and R3 have U_Activity "A", give U_RscCode = R1 OR
                // U_RscCode = R3.
                form.ChooseFromLists.Item(Cfl.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddOrConditions(selectedResources.ToArray(), "U_RscCode"));
            }
            else if (Cfl.ChooseFromListUID == "CFLOcrCodeH" || Cfl.ChooseFromListUID == "CFLOcrCodeI" || Cfl.ChooseFromListUID == "CFLOcrCodeC" || Cfl.ChooseFromListUID == "CFLOcrCodeS" || Cfl.ChooseFromListUID == "CFLOcrCodeR")
            {
                // When UseMultiDimensions returns 0, the custom distribution rule form opens for
                // the event's row and the standard list is cancelled. Any other result lets the
                // standard list open.
                if (CylaLia.ProcessForce.API.Documents.DistributionRules.DistributionRules.UseMultiDimensions() == 0)
                {
                    OpenSelectDistributionRuleForm(Cfl.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
                    this.SetBubbleEvent(false, "");
                }
                else {
                    CylaLia.ProcessForce.API.Documents.DistributionRules.DistributionRules.UseMultiDimensions();
                }
            }
            else if (Cfl.ChooseFromListUID == "CFL_CreateQualityControlTestFinalGood" || Cfl.ChooseFromListUID == "CFL_CreateQualityControlTestRawMaterial")
            {
                // Loaded from the form so the header item and the Items rows reflect what the user
                // currently sees.
                IManufacturingOrder mor = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (mor as UIUDOBean).LoadFromForm(form);
                var choose = form.ChooseFromLists;
                var chooseFromList = choose.Item(Cfl.ChooseFromListUID);
                try
                {
                    Conditions conds = null;
                    string itemCode = "";
                    string revision = "";

                    // The final good case uses the header item and revision. The raw material case
                    // uses the Items row stored for this form UID.
                    switch (Cfl.ChooseFromListUID)
                    {
                        case "CFL_CreateQualityControlTestFinalGood":
                            itemCode = mor.U_ItemCode;
                            revision = mor.U_Revision;
                            break;

                        case "CFL_CreateQualityControlTestRawMaterial":
                            // The dictionary maps a form UID to a 1-based row of the Items
                            // collection. With no entry, itemCode stays empty.
                            if (ManufacturingOrderContextMenuInitializer.QCTestRowNumbersRawMaterials.ContainsKey(FUID))
                            {
                                var rowNumber = ManufacturingOrderContextMenuInitializer.QCTestRowNumbersRawMaterials[FUID];
                                // Example: row 3 with five items selects line index 2. Row 0 or
                                // row 6 leaves itemCode empty, which ends in the error message
                                // below.
                                if (rowNumber > 0 && rowNumber <= mor.Items.Count)
                                {
                                    mor.Items.SetCurrentLine(rowNumber - 1);
                                    // A row that is not filled also leaves the item code empty.
                                    if ((mor.Items as ChildBeans).IsRowFilled())
                                    {
                                        itemCode = mor.Items.U_ItemCode;
                                        revision = mor.Items.U_Revision;
                                    }
                                }
                            }
                            break;
                    }

                    // With no item code, GetMORTestProtocolConditions is not called and conds
                    // stays null.
                    if (!string.IsNullOrEmpty(itemCode))
                    {
                        conds = GetMORTestProtocolConditions(itemCode, revision);
                    }

                    // A null or empty condition set shows the error with the item and revision,
                    // which may be empty strings, and cancels the event.
                    if (conds == null || conds.Count == 0)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_MOR_NoMatchingTestProtocolsForItemAndRevisionInfo", itemCode, revision);
                        base.SetBubbleEvent(false);
                    }

                    chooseFromList.SetConditions(conds);
                }
                finally
                {
                    // The release runs in finally, so both COM references are freed even if
                    // loading or a lookup throws.
                    Memory.ReleaseComObject(chooseFromList);
                    Memory.ReleaseComObject(choose);
                }
            }
            else if (Cfl.ChooseFromListUID == "CFL_CreateQualityControlTestOperation")
            {
                IManufacturingOrder mor = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (mor as UIUDOBean).LoadFromForm(form);
                var choose = form.ChooseFromLists;
                var chooseFromList = choose.Item(Cfl.ChooseFromListUID);
                try
                {
                    string itemCode = "";
                    string revision = "";
                    // Item and revision come from the header, not from the operation row. The row
                    // only decides whether conditions are built at all.
                    itemCode = mor.U_ItemCode;
                    revision = mor.U_Revision;
                    Conditions conds = null;
                    if (ManufacturingOrderContextMenuInitializer.QCTestRowNumbersOperations.ContainsKey(FUID))
                    {
                        var rowNumber = ManufacturingOrderContextMenuInitializer.QCTestRowNumbersOperations[FUID];
                        // Same 1-based bounds check as the raw material branch, this time against
                        // RoutingOperations.Count.
                        if (rowNumber > 0 && rowNumber <= mor.RoutingOperations.Count)
                        {
                            mor.RoutingOperations.SetCurrentLine(rowNumber - 1);
                            if ((mor.RoutingOperations as ChildBeans).IsRowFilled())
                            {
                                conds = GetMORTestProtocolConditions(itemCode, revision);
                            }
                        }
                    }

                    if (conds == null || conds.Count == 0)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_MOR_NoMatchingTestProtocolsForItemAndRevisionInfo", itemCode, revision);
                        base.SetBubbleEvent(false);
                    }

                    chooseFromList.SetConditions(conds);
                }
                finally
                {
                    Memory.ReleaseComObject(chooseFromList);
                    Memory.ReleaseComObject(choose);
                }
            }

            else if (Cfl.ChooseFromListUID == "CFL_OpenQualityControlTestMOR")
            {
                IManufacturingOrder mor = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (mor as UIUDOBean).LoadFromForm(form);
                var choose = form.ChooseFromLists;
                var chooseFromList = choose.Item(Cfl.ChooseFromListUID);
                try
                {
                    // Only the order's DocEntry narrows the open tests here; item, revision and
                    // the last argument are passed as empty strings.
                    Conditions conds = GetOpenQualityControlTestConditions(mor.DocEntry, "", "", "");
                    if (conds.Count == 0)
                    {
                        // This branch shows an informational message rather than an error, and
                        // cancels the event.
                        StatusBarTools.DisplayMessage("DORBEFEN_ManufacturingOrder_ThereAreNoQualityControlTestCreatedForThisMorMsg", BoMessageTime.bmt_Short, false);
                        base.SetBubbleEvent(false);
                    }
                    chooseFromList.SetConditions(conds);
                }
                finally
                {
                    Memory.ReleaseComObject(chooseFromList);
                    Memory.ReleaseComObject(choose);
                }
            }
            else if (Cfl.ChooseFromListUID == "CFL_OpenQualityControlTestFinalGood")
            {
                IManufacturingOrder mor = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (mor as UIUDOBean).LoadFromForm(form);
                var choose = form.ChooseFromLists;
                var chooseFromList = choose.Item(Cfl.ChooseFromListUID);
                try
                {
                    // Narrowed further by the header item and revision of the order.
                    Conditions conds = GetOpenQualityControlTestConditions(mor.DocEntry, mor.U_ItemCode, mor.U_Revision, "");
                    if (conds.Count == 0)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ManufacturingOrder_ThereAreNoQualityControlTestCreatedForThisMorMsg", BoMessageTime.bmt_Short, false);
                        base.SetBubbleEvent(false);
                    }
                    chooseFromList.SetConditions(conds);
                }
                finally
                {
                    Memory.ReleaseComObject(chooseFromList);
                    Memory.ReleaseComObject(choose);
                }
            }
            else if (Cfl.ChooseFromListUID == "CFL_OpenQualityControlTestOperation")
            {
                IManufacturingOrder mor = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (mor as UIUDOBean).LoadFromForm(form);
                var choose = form.ChooseFromLists;
                var chooseFromList = choose.Item(Cfl.ChooseFromListUID);
                Conditions conds = null;
                try
                {

                    // The operation row comes from QCTestRowNumbersOperations, keyed by the same
                    // form UID.
                    if (ManufacturingOrderContextMenuInitializer.QCTestRowNumbersOperations.ContainsKey(FUID))
                    {
                        var rowNumber = ManufacturingOrderContextMenuInitializer.QCTestRowNumbersOperations[FUID];
                        if (rowNumber > 0 && rowNumber <= mor.RoutingOperations.Count)
                        {
                            mor.RoutingOperations.SetCurrentLine(rowNumber - 1);
                            if ((mor.RoutingOperations as ChildBeans).IsRowFilled())
                            {
                                var docEntry = mor.DocEntry;
                                var code = mor.RoutingOperations.U_OprCode;
                                // Tests are filtered by the order's DocEntry and the operation
                                // code of the selected row.
                                conds = GetOpenQualityControlTestOperationConditions(docEntry, code);
                            }
                        }
                    }
                    if (conds == null || conds.Count == 0)
                    {
                        // Covers three cases: no stored row, a row out of range, or an empty row,
                        // as well as no matching tests.
                        StatusBarTools.DisplayMessage("DORBEFEN_ManufacturingOrder_ThereAreNoQualityControlTestCreatedForThisOperationInMorMsg", BoMessageTime.bmt_Short, false);
                        base.SetBubbleEvent(false);
                    }
                    chooseFromList.SetConditions(conds);
                }
                finally
                {
                    Memory.ReleaseComObject(chooseFromList);
                    Memory.ReleaseComObject(choose);
                }
            }
            else if (Cfl.ChooseFromListUID == "CFL_OpenQualityControlTestRawMaterial")
            {
                IManufacturingOrder mor = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (mor as UIUDOBean).LoadFromForm(form);
                var choose = form.ChooseFromLists;
                var chooseFromList = choose.Item(Cfl.ChooseFromListUID);
                Conditions conds = null;
                try
                {
                    if (ManufacturingOrderContextMenuInitializer.QCTestRowNumbersRawMaterials.ContainsKey(FUID))
                    {
                        var rowNumber = ManufacturingOrderContextMenuInitializer.QCTestRowNumbersRawMaterials[FUID];
                        if (rowNumber > 0 && rowNumber <= mor.Items.Count)
                        {
                            mor.Items.SetCurrentLine(rowNumber - 1);
                            if ((mor.Items as ChildBeans).IsRowFilled())
                            {
                                var docEntry = mor.DocEntry;
                                var itemCode = mor.Items.U_ItemCode;
                                var revision = mor.Items.U_Revision;
                                // Tests are filtered by the order's DocEntry and the selected raw
                                // material row's item and revision.
                                conds = GetOpenQualityControlTestRawMaterialConditions(docEntry, itemCode, revision);
                            }
                        }
                    }
                    if (conds == null || conds.Count == 0)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ManufacturingOrder_ThereAreNoQualityControlTestCreatedForThisRawMaterialInMorMsg", BoMessageTime.bmt_Short, false);
                        base.SetBubbleEvent(false);
                    }
                    chooseFromList.SetConditions(conds);
                }
                finally
                {
                    Memory.ReleaseComObject(chooseFromList);
                    Memory.ReleaseComObject(choose);
                }
            }
            else if (Cfl.ChooseFromListUID == "CFL_Bin")
            {
                Items items = form.Items;
                Item item = items.Item("Items");
                Matrix oMatrix = (Matrix)item.Specific;
                Columns columns = oMatrix.Columns;
                // The row with cell focus decides which warehouse cell is read.
                CellPosition cellPos = oMatrix.GetCellFocus();
                int currRow = cellPos.rowIndex;
                // Column col_122 of the Items matrix is read as the warehouse code for the bin
                // lookup.
                Column columnWhsCode = columns.Item("col_122");
                Cell whsCodeCell = columnWhsCode.Cells.Item(currRow);
                EditText whsCode = (EditText)whsCodeCell.Specific;
                try
                {
                    string whsCodeVal = whsCode.Value;

                    // With no warehouse code, the event is not cancelled and the standard list
                    // opens unfiltered.
                    if (!string.IsNullOrEmpty(whsCodeVal))
                    {
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_BinLocations");
                        // The warehouse code passes through Parameters.ParseParameter before it
                        // goes into the SQL. Only BinCode is selected, matching the single caption
                        // below.
                        DataSelectorForm.DataTable = $"SELECT \"BinCode\" FROM \"OBIN\" WHERE \"WhsCode\" = {Parameters.ParseParameter(whsCodeVal)}";
                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.InfoMessage = string.Empty;
                        DataSelectorForm.FormUid = FUID;
                        DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("CodeColumnDescription") };
                        DataSelectorForm.OpenForm(itemEvent.CFL_Event.ChooseFromListUID, itemEvent);
                        SetBubbleEvent(false);
                    }
                }
                finally
                {
                    // Every COM object taken along the way is released together in finally, even
                    // if opening the selector throws.
                    Memory.ReleaseComObject(new object[] { whsCode, whsCodeCell, cellPos, columns, oMatrix, item, items });
                }
            }
            else if (Cfl.ChooseFromListUID == "CFL_MOR_OPR_PRP_WRD_CODE")
            {
                // OperPrpDT holds the grid rows of operation properties.
                DataTable dt = form.DataSources.DataTables.Item("OperPrpDT");

                // Cfl.Row indexes the grid's data table directly, without the minus one used by
                // the matrix branches.
                String prpCode = dt.GetValue("U_PrpCode", Cfl.Row);

                List<string> codes = new List<string>();
                // GetOperationPropertyWordsCodes returns the word codes defined for that property,
                // read row by row.
                using (CTRecordset rs = CylaLia.ProcessForce.API.Queries.Query.TechnologyQueries.GetOperationPropertyWordsCodes(string.Empty, prpCode))
                {
                    for (int i = 0; i < rs.RecordCount; i++)
                    {
                        codes.Add(rs.Fields.Item("U_WordCode").Value);
                        rs.MoveNext();
                    }
                }


                // With no word codes the event is cancelled. The empty condition set is still
                // applied below.
                if (codes.Count == 0)
                    SetBubbleEvent(false);
                // Codes are joined as U_WordCode = code with OR, so any of the property's words
                // can be chosen.
                form.ChooseFromLists.Item(Cfl.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(codes.ToArray(), "U_WordCode", BoConditionOperation.co_EQUAL, BoConditionRelationship.cr_OR));
            }
            else if (Cfl.ChooseFromListUID == "CFL_MOR_OPR_RSC_PRP_WRD_CODE")
            {
                // Same as the operation branch, but reads ResPropDT and resource property words.
                DataTable dt = form.DataSources.DataTables.Item("ResPropDT");


                String prpCode = dt.GetValue("U_PrpCode", Cfl.Row);

                List<string> codes = new List<string>();
                using (CTRecordset rs = CylaLia.ProcessForce.API.Queries.Query.TechnologyQueries.GetResourcePropertyWordsCodes(string.Empty, prpCode))
                {
                    for (int i = 0; i < rs.RecordCount; i++)
                    {
                        codes.Add(rs.Fields.Item("U_WordCode").Value);
                        rs.MoveNext();
                    }
                }

                if (codes.Count == 0)
                    SetBubbleEvent(false);
                form.ChooseFromLists.Item(Cfl.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(codes.ToArray(), "U_WordCode", BoConditionOperation.co_EQUAL, BoConditionRelationship.cr_OR));
            }

            else if (Cfl.ChooseFromListUID == "OprCflPrcl")
            {
                IManufacturingOrder mor = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (mor as UIUDOBean).LoadFromForm(form, "header");
                string _itemCode = mor.U_ItemCode;
                DataSource dataSources = form.DataSources;
                DBDataSources dbDS = dataSources.DBDataSources;
                DBDataSource dataSource = dbDS.Item("@DORBEFEN_MOR12");
                // Matrix rows are 1-based and the data source is 0-based, hence itemEvent.Row - 1.
                string _oprCode = dataSource.GetValue("U_OprCode", itemEvent.Row - 1).Trim();

                try
                {

                    // Builds (U_ItemCode = item) AND (U_TrsOprCode = operation). The second
                    // condition sets no relationship because it is the last one.
                    Conditions con = (Conditions)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);
                    {
                        {
                            Condition c = con.Add();
                            c.BracketOpenNum = 1;
                            c.Alias = "U_ItemCode";
                            c.Operation = BoConditionOperation.co_EQUAL;
                            c.CondVal = _itemCode;
                            c.BracketCloseNum = 1;
                            c.Relationship = BoConditionRelationship.cr_AND;
                        }
                        {
                            Condition c = con.Add();
                            c.BracketOpenNum = 1;
                            c.Alias = "U_TrsOprCode";
                            c.Operation = BoConditionOperation.co_EQUAL;
                            c.CondVal = _oprCode;
                            c.BracketCloseNum = 1;
                        }
                    }
                    form.ChooseFromLists.Item(Cfl.ChooseFromListUID).SetConditions(con);
                }
                finally
                {
                    // Only the data source objects are released here; the Conditions object is
                    // handed to SetConditions.
                    Memory.ReleaseComObject(new object[] { dataSource, dbDS, dataSources });
                }

            }

            else if (Cfl.ChooseFromListUID == "CFL_ItmRev" || Cfl.ChooseFromListUID == "CFL_ScrRev" || Cfl.ChooseFromListUID == "CFL_CopRev" || Cfl.ChooseFromListUID == "CFL_PhaRev")
            {
                (form.Items.Item(itemEvent.ItemUID).Specific as Matrix).FlushToDataSource();
                // par5 holds extra WHERE text for the revision filter, and stays empty when no
                // revision is typed.
                string par5 = string.Empty;
                string itemcode = string.Empty;

                Items matrixItems = itemEvent.CurrentForm.Items;
                Item matrixItem = matrixItems.Item(itemEvent.ItemUID);
                Matrix revisionMatrix = matrixItem.Specific as Matrix;
                EditText revisionCell = revisionMatrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row) as EditText;
                // The revision is taken from the cell's EditText as typed. The item code comes
                // from the data source.
                string revision = revisionCell.Value;
                // These references are released right after the value is read, before the selector
                // is set up.
                Memory.ReleaseComObject(new object[] { revisionCell, revisionMatrix, matrixItem, matrixItems });
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_BOMREVISIONLIST");

                // The HANA text quotes identifiers and the other uses brackets. {0} to {3} take
                // translated labels for the ACT, BPO, ENG and OBS status codes, {4} the item code
                // and {5} par5.
                string query = ConnectionHolder.DbType == DatabaseType.dst_HANADB ?
                                "SELECT t0.\"U_Code\", T0.\"U_Description\", CASE WHEN t0.\"U_Status\" = 'ACT' THEN '{0}' WHEN t0.\"U_Status\" = 'BPO' THEN '{1}' WHEN t0.\"U_Status\" = 'ENG' THEN '{2}' WHEN t0.\"U_Status\" = 'OBS' THEN '{3}' END \"Status\" FROM \"@DORBEFEN_IDT1\" t0 INNER JOIN \"@DORBEFEN_OIDT\" t1 ON t0.\"Code\" = t1.\"Code\" WHERE t1.\"U_ItemCode\" = {4} {5}"
                                :
                                "select t0.U_Code ,T0.U_Description , CASE when t0.U_Status ='ACT' then '{0}'when t0.U_Status ='BPO' then '{1}' when t0.U_Status ='ENG' then '{2}' when t0.U_Status ='OBS' then '{3}' end from [@DORBEFEN_IDT1] t0 inner join [@DORBEFEN_OIDT] t1 on t0.Code=t1.Code where t1.U_ItemCode={4} {5}";
                // Each list UID maps to the data source of its own matrix. The item code is read
                // at itemEvent.Row - 1 after the matrix was flushed to the data source.
                switch (Cfl.ChooseFromListUID)
                {
                    case "CFL_ItmRev":
                        itemcode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR3").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                        break;

                    case "CFL_ScrRev":
                        var dataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR4");
                        itemcode = dataSource.GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                        break;

                    case "CFL_CopRev":
                        itemcode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR1").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                        break;

                    case "CFL_PhaRev":
                        itemcode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR2").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                        
                        break;
                }

                // The event arguments are captured before the task, so the selector gets the
                // original column, row, list UID and item.
                DataSelectotEventArgs evargs = new DataSelectotEventArgs(itemEvent.ColUID, itemEvent.FormUID, itemEvent.Row, Cfl.ChooseFromListUID, form.UniqueID, form.UniqueID, true, itemEvent.FormTypeEx, itemEvent.ItemUID);
                // Building and opening the selector is deferred into a Task that starts after the
                // event is cancelled.
                System.Threading.Tasks.Task ClickTask = new System.Threading.Tasks.Task(() =>
                {
                    if (!string.IsNullOrEmpty(revision))
                    {
                        // If the typed revision exists exactly for the item, the second EXISTS is
                        // true for every row and all revisions show. Otherwise only codes starting
                        // with the typed text show. For example, typing B with no revision B lists
                        // B1 and B2.
                        par5 = $" and ((\"U_Code\" like {Parameters.ParseParameter(revision)}{(ConnectionHolder.DbType == DatabaseType.dst_HANADB ? "||" : "+")}'%' and not exists (select \"U_Code\" from \"@DORBEFEN_IDT1\" where \"U_ParentItemCode\"={Parameters.ParseParameter(itemcode)} and \"U_Code\"={Parameters.ParseParameter(revision)} )) or (exists (select \"U_Code\" from \"@DORBEFEN_IDT1\" where \"U_ParentItemCode\"={Parameters.ParseParameter(itemcode)} and \"U_Code\"={Parameters.ParseParameter(revision)} ) )) ";
                    }

                    // Placeholders are filled in order: four status labels, the parsed item code,
                    // then the optional revision filter.
                    DataSelectorForm.DataTable = string.Format(query, Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusACT"),
                                                                    Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusBPO"),
                                                                    Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusENG"),
                                                                    Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusOBS"),
                                                                    Parameters.ParseParameter(itemcode),
                                                                    par5);
                    DataSelectorForm.MultipleSelection = false;
                    DataSelectorForm.InfoMessage = string.Empty;
                    DataSelectorForm.FormUid = FUID;
                    DataSelectorForm.GridCaptions = new string[] {Translation.GetTranslatedMessage("DORBEFEN_IDT_Code"),
                                                            Translation.GetTranslatedMessage("DORBEFEN_IDT_Description"),
                                                            Translation.GetTranslatedMessage("DORBEFEN_IDT_Stamanatus")
                                                        };
                    DataSelectorForm.OpenForm(evargs.Type, evargs);
                });
                // The event is cancelled before the task starts, so the standard list is stopped
                // before the selector opens.
                SetBubbleEvent(false);
                ClickTask.Start();
            }

            else if (Cfl.ChooseFromListUID == "CFL_15")
            {
                IManufacturingOrder mor = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (mor as UIUDOBean).LoadFromForm(form, "header");
              
                // Confirmed-only mode is on when OADP's U_AprRDRMO is "Y", compared
                // case-insensitively.
                bool useConfirmedOrdersOnly = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OADP", "U_AprRDRMO").Equals("Y", StringComparison.InvariantCultureIgnoreCase);
                var listOfMors = new List<int>();
                (mor as CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder).GetListOfMorsWithAllRelationsToCurrentMor(mor.DocEntry, ref listOfMors);
                listOfMors.Add(mor.DocEntry);
                var sql = Query.TechnologyQueries.GetAvailableSalesOrdersForMORs(listOfMors);
                if (useConfirmedOrdersOnly)
                {
                    // Appending with AND requires the query text from
                    // GetAvailableSalesOrdersForMORs to end in a WHERE clause with a t0 alias.
                    sql += " AND t0.\"Confirmed\" = 'Y'";
                }           
                DataSelectorForm.FormUid = itemEvent.FormUID;
                DataSelectorForm.DataTable = sql;
                // Multiple selection is enabled, so several sales orders can be picked at once.
                DataSelectorForm.MultipleSelection = true;
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ListOfSalesOrders");
                // Seven flags, matched to the grid columns by position; only the first column is
                // hidden.
                DataSelectorForm.GridVisibles = new bool[] { 
                                         false,                        
                                         true,
                                         true,
                                         true,
                                         true,
                                         true,true };
                DataSelectorForm.OpenForm("CFL_15", itemEvent);
                SetBubbleEvent(false);
            }
            else if (Cfl.ChooseFromListUID == "OprOvlCflN")
            {
                // OpenOperationOverlayCFL handles this list, and the standard list is cancelled.
                OpenOperationOverlayCFL(itemEvent);
                SetBubbleEvent(false);
            }
            else if (Cfl.ChooseFromListUID == "RscMflC")
            {
                // Machines is cleared on each open, so rows from an earlier open do not remain.
                form.DataSources.DataTables.Item("Machines").Rows.Clear();

                DataTable dt = form.DataSources.DataTables.Item("OprRscGrdDT");

                int j = 0;
                // lineID is read once from the event's row and written into every Machines row as
                // LineNum.
                object lineID = dt.GetValue("U_LineNum", itemEvent.Row);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // One query runs per grid row. Only resources whose U_Activity is "A" in
                    // @DORBEFEN_ORSC pass.
                    if (QueryManager.ExecuteSimpleQuery<string>("",
                        "@DORBEFEN_ORSC",
                        "U_Activity",
                        "U_RscCode",
                        dt.GetValue("U_RscCode", i)
                        ) != "A")
                        continue;
                    dynamic varRscType = dt.GetValue("U_RscType", i);
                    // Only rows whose U_RscType is "M" are kept.
                    if (varRscType != "M")
                        continue;


                    dynamic varRscCode = dt.GetValue("U_RscCode", i);
                    if (string.IsNullOrEmpty(varRscCode))
                        continue;

                    dynamic varActive = dt.GetValue("U_Active", i);
                    // Only an explicit "N" excludes a row; empty or other values pass.
                    if (varActive == "N")
                        continue;

                    dynamic varName = dt.GetValue("RresourceName", i).Trim();
                    dynamic varLineNum = dt.GetValue("U_LineNum", i);
                    // j counts the Machines rows written so far. For example, if grid rows 0 to 3
                    // are read and row 1 is filtered out, rows 0, 2 and 3 become Machines rows 0,
                    // 1 and 2 with Position 1, 2 and 3.
                    form.DataSources.DataTables.Item("Machines").Rows.Add(1);
                    form.DataSources.DataTables.Item("Machines").SetValue("U_RscCode", j, varRscCode);
                    form.DataSources.DataTables.Item("Machines").SetValue("U_LineNum", j, varLineNum);
                    form.DataSources.DataTables.Item("Machines").SetValue("LineNum", j, lineID);
                    form.DataSources.DataTables.Item("Machines").SetValue("Position", j, j + 1);
                    form.DataSources.DataTables.Item("Machines").SetValue("RscName", j, varName);
                    j++;
                }
                DataSelectorForm.FormUid = itemEvent.FormUID;
                DataSelectorForm.DataTable = form.DataSources.DataTables.Item("Machines");
                DataSelectorForm.MultipleSelection = false;
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_RESOURCEMACHINE_CFL_Title");
                // Five columns, with U_LineNum and Pos hidden. Their captions are left
                // untranslated.
                DataSelectorForm.GridVisibles = new bool[5] { true, true, true, false, false };
                DataSelectorForm.GridCaptions = new string[5] { Translation.GetTranslatedMessage("DORBEFEN_RESOURCECODE_CFL"), Translation.GetTranslatedMessage("DORBEFEN_RESOURCENAME_CFL"), Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAYPosition"), "U_LineNum", "Pos" };
                // The selector reads the filled Machines data table directly instead of SQL, under
                // the type "Machines".
                DataSelectorForm.OpenForm("Machines", itemEvent);
                SetBubbleEvent(false);
            }
        }

    }

}
