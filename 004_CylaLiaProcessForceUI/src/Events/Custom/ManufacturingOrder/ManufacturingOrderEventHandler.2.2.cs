/*
 * Narrows or replaces the manufacturing order form's choose-from-list lookups before they open,
 * switching on the list's UID. Most branches rebuild the order from the form through the UDO
 * factory and LoadFromForm, query related records, and pass the resulting codes to SetConditions
 * so the list shows only matching rows. Other branches fill the static DataSelectorForm
 * properties, call OpenForm, and cancel the standard list with SetBubbleEvent(false); those shared
 * properties must be set before OpenForm. The quality control branches read a previously chosen
 * row from dictionaries on ManufacturingOrderContextMenuInitializer keyed by the form UID, and
 * several branches release the COM objects they obtain in finally blocks.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom;
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrder;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Events.CFL;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Buttons;
using CylaLia.Core.UI.ExceptionHandling;
using CylaLia.ProcessForce.API.Documents;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before a choose-from-list opens. SetBubbleEvent(false) cancels the standard list.
        /// Branches that never call it let the list open with whatever conditions they set.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            // The UID is held in a local because the quality control cases switch on it a second
            // time.
            string chooseFromListUID = cflEvent.ChooseFromListUID;

            switch (chooseFromListUID)
            {
                case "ParentMorCfl":
                    // While the guard field updateClickAfterParentCflGuard is set, no selector
                    // opens. The SetBubbleEvent(false) after this block still cancels the standard
                    // list.
                    if (!updateClickAfterParentCflGuard)
                    {
                        // The order is rebuilt from the form's current values, so the parent query
                        // uses the DocEntry and item shown on screen.
                        var updatedMor = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Mor) as IManufacturingOrder;
                        (updatedMor as UIUDOBean).LoadFromForm(form);
                        // The query receives the order's own DocEntry and item code, and its
                        // result becomes the selector's data table.
                        var parentMorCflUpdateClickQuery = API.Queries.Query.TechnologyQueries.GetAvailableParentMors(updatedMor.DocEntry, updatedMor.U_ItemCode);

                        // The selector settings are static and outlive each call, so every setting
                        // this branch depends on is assigned here rather than left from an earlier
                        // caller.
                        DataSelectorForm.AutoCallWhenOneResult = false;
                        DataSelectorForm.Title = Translations.Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectionCflTitle");
                        DataSelectorForm.DataTable = parentMorCflUpdateClickQuery;
                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.InfoMessage = String.Empty;
                        DataSelectorForm.FormUid = itemEvent.FormUID;
                        // Seven captions are supplied in column order to label the grid columns of
                        // the query result.
                        DataSelectorForm.GridCaptions =
                            new[] { Translations.Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorDocEntry")
                           ,Translations.Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorDocNum")
                           ,Translations.Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorItemCode")
                           ,Translations.Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorQuantity")
                           ,Translations.Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorParentMorDocNum")
                           ,Translations.Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorParentMorDocEntry")
                           ,Translations.Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorStatus") };

                        // OpenForm builds the selector from the static settings above, so they
                        // must all be assigned before this call.
                        DataSelectorForm.OpenForm("ParentMorCfl", itemEvent, true);
                    }
                    // Cancelling here stops the standard list from opening, whether or not the
                    // selector was shown.
                    SetBubbleEvent(false);
                    break;

                case "CFL_OMOR":

                    // Each code from GetCodesForBomPhantoms becomes a Code NOT EQUAL condition
                    // joined by AND, so the list hides those codes. For example, codes P1 and P2
                    // give Code <> P1 AND Code <> P2.
                    Conditions oMorAvailableProductionConditions = ChooseFromListConditionTools.AddConditions(API.Queries.Query.TechnologyQueries.GetCodesForBomPhantoms(string.Empty).ToArray(),
                                                    "Code", BoConditionOperation.co_NOT_EQUAL, BoConditionRelationship.cr_AND);
                    form.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(oMorAvailableProductionConditions);
                    break;

                case "RtgCodeCFL":

                    // The order is rebuilt from the form to read its item code and revision.
                    IManufacturingOrder worker = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Mor) as IManufacturingOrder;
                    (worker as UIUDOBean).LoadFromForm(form);

                    Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Rtg);
                    // Without an item there is nothing to match routings against, so the list is
                    // cancelled and no conditions are set.
                    if (string.IsNullOrEmpty(worker.U_ItemCode))
                    {
                        SetBubbleEvent(false);
                        break;
                    }

                    // The codes from GetAvalibleRouting for this item and revision become the
                    // routing filter.
                    List<string> list = GetAvalibleRouting(worker.U_ItemCode, worker.U_Revision);
                    // An empty result cancels the list. The conditions are still built and set
                    // afterwards.
                    if (list.Count == 0)
                        SetBubbleEvent(false);

                    SAPbouiCOM.ChooseFromList sap = form.ChooseFromLists.Item(cflEvent.ChooseFromListUID);
                    // AddOrConditions builds the conditions from the routing codes on the
                    // U_RtgCode alias.
                    Conditions aiw3 = ChooseFromListConditionTools.AddOrConditions(list.ToArray(), "U_RtgCode");
                    sap.SetConditions(aiw3);
                    break;

                // Both resource lists filter on the operation row currently selected in the
                // Operation matrix.
                case "RscCflC":
                case "RscCflN":

                    // GetNextSelectedRow(0, ...) returns the first selected matrix row, which is
                    // 1-based. Subtracting one gives the data source offset, so selected row 3
                    // reads offset 2 of @DORBEFEN_MOR12.
                    int rowNum1 = ((Matrix)form.Items.Item("Operation").Specific).GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder) - 1;
                    DBDataSource sys = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR12");
                    var baseRtgCode = sys.GetValue("U_BaseRtgCode", rowNum1).Trim();
                    var operationCode = sys.GetValue("U_OprCode", rowNum1).Trim();
                    string baseMorCode = sys.GetValue("U_BaseMorCode", rowNum1).Trim();
                    // This value is passed through Convert.ToInt32 below. That call accepts
                    // surrounding spaces, which is why no Trim is needed, but it throws a
                    // FormatException on an empty or non-numeric string.
                    var baseRtgOprCode = sys.GetValue("U_BaseRtgOprCode", rowNum1);
                    var baseRevCode = sys.GetValue("U_BaseRevCode", rowNum1).Trim();
                    // Alternative resources are looked up by base order, base revision, routing
                    // operation line, base routing and operation code.
                    var resources = API.Queries.Query.TechnologyQueries.GetAlternativeResourcesGant(string.Empty, baseMorCode, baseRevCode, Convert.ToInt32(baseRtgOprCode),
                        baseRtgCode, operationCode);

                    // When the order has no alternative resources for this operation, the list
                    // falls back to the resources defined on the operation itself in @DORBEFEN_OPR2.
                    if (resources.RecordCount == 0)
                    {
                        // The first recordset is freed before the variable is reassigned to the
                        // fallback result.
                        resources.CleanMemory();
                        QueryManager queryManager = new QueryManager();
                        queryManager.SimpleTableName = "@DORBEFEN_OPR2";
                        queryManager.SetSimpleResultFields(new string[] { "U_RscCode" });
                        queryManager.SetSimpleWhereFields(new string[] { "U_OprCode" });
                        // The fallback returns the field U_RscCode, the same name the loop below
                        // reads, so either recordset can be read the same way.
                        resources = queryManager.ExecuteSimpleParameters(string.Empty, operationCode);
                    }

                    List<string> resourceCodes = new List<string>();
                    // MoveFirst rewinds whichever recordset is now held before every U_RscCode is
                    // collected with its spaces trimmed.
                    resources.MoveFirst();
                    while (!resources.EoF)
                    {
                        resourceCodes.Add(resources.Fields.Item("U_RscCode").Value.Trim());
                        resources.MoveNext();
                    }
                    // The recordset is freed once its codes are copied, since it is not read
                    // again.
                    resources.CleanMemory();

                    List<string> codeFilterList = new List<string>();
                    QueryManager qm = new QueryManager();
                    qm.SimpleTableName = "@DORBEFEN_ORSC";
                    // The where fields line up, in order, with the parameters passed below:
                    // U_Activity with "A", and U_RscCode with the IN list.
                    qm.SetSimpleWhereFields(new string[] { "U_Activity", "U_RscCode" });
                    qm.SetSimpleResultFields(new string[] { "U_RscCode" });
                    // Only resources whose U_Activity is "A" in @DORBEFEN_ORSC are kept. The
                    // collected codes go into one IN clause.
                    CTRecordset rs = qm.ExecuteSimpleParameters("", "A", QueryManager.GenerateSqlInStatment(resourceCodes));
                    try
                    {
                        // The loop is bounded by RecordCount and advances with MoveNext, taking
                        // the first result column of each row.
                        for (int i = 0; i < rs.RecordCount; i++)
                        {
                            codeFilterList.Add(rs.Fields.Item(0).Value.ToString());
                            rs.MoveNext();
                        }
                    }
                    finally
                    {
                        // Disposal runs even if reading a field throws.
                        if (rs != null)
                            rs.Dispose();
                    }

                    // Only the active resource codes become U_RscCode conditions on the list.
                    form.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddOrConditions(codeFilterList.ToArray(), "U_RscCode"));
                    break;

                // All five CFLOcrCode lists share one rule based on the value of
                // UseMultiDimensions.
                case "CFLOcrCodeH":
                case "CFLOcrCodeI":
                case "CFLOcrCodeC":
                case "CFLOcrCodeS":
                case "CFLOcrCodeR":
                    // A result of 0 opens the distribution rule selector for the clicked row and
                    // cancels the standard list. A result of 1 or more, or a negative one, leaves
                    // the standard list to open unchanged.
                    if (API.Documents.DistributionRules.DistributionRules.UseMultiDimensions() == 0)
                    {
                        OpenSelectDistributionRuleForm(cflEvent.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
                        SetBubbleEvent(false, "");
                        break;
                    }
                    else if (API.Documents.DistributionRules.DistributionRules.UseMultiDimensions() >= 1)
                    {
                        break;
                    }
                    break;

                // Both create-test lists filter test protocols by an item and revision. The final
                // good list uses the order's own item; the raw material list uses the item on the
                // chosen raw material row.
                case "CFL_CreateQualityControlTestFinalGood":
                case "CFL_CreateQualityControlTestRawMaterial":

                    var morCFL_UpdateClickMor = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Mor) as IManufacturingOrder;
                    (morCFL_UpdateClickMor as UIUDOBean).LoadFromForm(form);

                    // The collection and list are kept in locals so the finally block can release
                    // both COM objects.
                    ChooseFromListCollection cflCollection = form.ChooseFromLists;
                    ChooseFromList cfl = cflCollection.Item(cflEvent.ChooseFromListUID);
                    try
                    {
                        Conditions cfl_OMORConditions = null;
                        string itemCode = "";
                        string itemRevision = "";

                        switch (chooseFromListUID)
                        {
                            case "CFL_CreateQualityControlTestFinalGood":
                                itemCode = morCFL_UpdateClickMor.U_ItemCode;
                                itemRevision = morCFL_UpdateClickMor.U_Revision;
                                break;

                            case "CFL_CreateQualityControlTestRawMaterial":
                                // The row comes from QCTestRowNumbersRawMaterials, keyed by this
                                // form's UID. Without an entry the item stays empty and the list
                                // is cancelled below.
                                if (ManufacturingOrderContextMenuInitializer.QCTestRowNumbersRawMaterials.ContainsKey(FormUID))
                                {
                                    int selectedRow = ManufacturingOrderContextMenuInitializer.QCTestRowNumbersRawMaterials[FormUID];
                                    // Stored rows are 1-based. For example, a row of 2 is accepted
                                    // when at least two item lines exist, and it selects line
                                    // index 1.
                                    if (selectedRow > 0 && selectedRow <= morCFL_UpdateClickMor.Items.Count)
                                    {
                                        morCFL_UpdateClickMor.Items.SetCurrentLine(selectedRow - 1);

                                        // Only a filled line supplies an item. An empty line
                                        // leaves itemCode blank.
                                        if ((morCFL_UpdateClickMor.Items as ChildBeans).IsRowFilled())
                                        {
                                            itemCode = morCFL_UpdateClickMor.Items.U_ItemCode;
                                            itemRevision = morCFL_UpdateClickMor.Items.U_Revision;
                                        }
                                    }
                                }
                                break;
                        }

                        // GetMORTestProtocolConditions is called only when an item is known.
                        // Otherwise the conditions stay null.
                        if (!string.IsNullOrEmpty(itemCode))
                        {
                            cfl_OMORConditions = GetMORTestProtocolConditions(itemCode, itemRevision);
                        }

                        // Null or empty conditions show an error naming the item and revision and
                        // cancel the list. SetConditions still runs afterwards with whatever was
                        // built.
                        if (cfl_OMORConditions == null || cfl_OMORConditions.Count == 0)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_MOR_NoMatchingTestProtocolsForItemAndRevisionInfo", itemCode, itemRevision);
                            base.SetBubbleEvent(false);
                        }

                        cfl.SetConditions(cfl_OMORConditions);
                    }
                    finally
                    {
                        // The list and collection are released in finally, so they are freed even
                        // when building the conditions throws.
                        Memory.ReleaseComObject(cfl);
                        Memory.ReleaseComObject(cflCollection);
                    }
                    break;

                // Operation tests always use the order's own item and revision. The selected
                // operation row only decides whether conditions are built at all.
                case "CFL_CreateQualityControlTestOperation":

                    var morCFL_CreateQualityControlTest = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Mor) as IManufacturingOrder;
                    (morCFL_CreateQualityControlTest as UIUDOBean).LoadFromForm(form);

                    ChooseFromListCollection cflCollection1 = form.ChooseFromLists;
                    ChooseFromList cfl1 = cflCollection1.Item(cflEvent.ChooseFromListUID);
                    try
                    {
                        string itemCode = "";
                        string itemRevision = "";
                        itemCode = morCFL_CreateQualityControlTest.U_ItemCode;
                        itemRevision = morCFL_CreateQualityControlTest.U_Revision;

                        Conditions cfl_OMORConditions = null;

                        // The row comes from QCTestRowNumbersOperations, keyed by form UID. It is
                        // checked against the RoutingOperations count and applied 1-based.
                        if (ManufacturingOrderContextMenuInitializer.QCTestRowNumbersOperations.ContainsKey(FormUID))
                        {
                            int selectedRow = ManufacturingOrderContextMenuInitializer.QCTestRowNumbersOperations[FormUID];
                            if (selectedRow > 0 && selectedRow <= morCFL_CreateQualityControlTest.RoutingOperations.Count)
                            {
                                morCFL_CreateQualityControlTest.RoutingOperations.SetCurrentLine(selectedRow - 1);

                                if ((morCFL_CreateQualityControlTest.RoutingOperations as ChildBeans).IsRowFilled())
                                {
                                    // The operation itself is not part of this filter; only the
                                    // order's item and revision are passed.
                                    cfl_OMORConditions = GetMORTestProtocolConditions(itemCode, itemRevision);
                                }
                            }
                        }
                        if (cfl_OMORConditions == null || cfl_OMORConditions.Count == 0)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_MOR_NoMatchingTestProtocolsForItemAndRevisionInfo", itemCode, itemRevision);
                            base.SetBubbleEvent(false);
                        }

                        cfl1.SetConditions(cfl_OMORConditions);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(cfl1);
                        Memory.ReleaseComObject(cflCollection1);
                    }
                    break;

                // Lists the quality control tests linked to this order as a whole.
                case "CFL_OpenQualityControlTestMOR":

                    var mor = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Mor) as IManufacturingOrder;
                    (mor as UIUDOBean).LoadFromForm(form);

                    ChooseFromListCollection cflCollection2 = form.ChooseFromLists;
                    ChooseFromList cfl2 = cflCollection2.Item(cflEvent.ChooseFromListUID);
                    try
                    {
                        // The conditions depend on the order's DocEntry alone, with the other
                        // three arguments passed as empty strings.
                        Conditions cfl_OMOR_QCTestMORsConditions = GetOpenQualityControlTestConditions(mor.DocEntry, "", "", "");
                        // When nothing matches, an information message rather than an error is
                        // shown and the list is cancelled.
                        if(cfl_OMOR_QCTestMORsConditions.Count == 0)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_ManufacturingOrder_ThereAreNoQualityControlTestCreatedForThisMorMsg");
                            base.SetBubbleEvent(false);
                        }
                        cfl2.SetConditions(cfl_OMOR_QCTestMORsConditions);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(cfl2);
                        Memory.ReleaseComObject(cflCollection2);
                    }
                    break;

                case "CFL_OpenQualityControlTestFinalGood":

                    var morCFL_UpdateClickFG = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Mor) as IManufacturingOrder;
                    (morCFL_UpdateClickFG as UIUDOBean).LoadFromForm(form);

                    ChooseFromListCollection cflCollection3 = form.ChooseFromLists;
                    ChooseFromList cfl3 = cflCollection3.Item(cflEvent.ChooseFromListUID);
                    try
                    {

                        // Final good tests are matched by DocEntry plus the order's own item and
                        // revision, with the last argument left empty.
                        Conditions cfl_OMOR_QCTestFGConditions = GetOpenQualityControlTestConditions(morCFL_UpdateClickFG.DocEntry, morCFL_UpdateClickFG.U_ItemCode, morCFL_UpdateClickFG.U_Revision, "");
                        if (cfl_OMOR_QCTestFGConditions.Count == 0)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_ManufacturingOrder_ThereAreNoQualityControlTestCreatedForThisMorMsg");
                            base.SetBubbleEvent(false);
                        }
                        cfl3.SetConditions(cfl_OMOR_QCTestFGConditions);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(cfl3);
                        Memory.ReleaseComObject(cflCollection3);
                    }
                    break;

                case "CFL_OpenQualityControlTestOperation":

                    var morCFL_OpenQualityControlTestOperation = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Mor) as IManufacturingOrder;
                    (morCFL_OpenQualityControlTestOperation as UIUDOBean).LoadFromForm(form);

                    ChooseFromListCollection cflCollection4 = form.ChooseFromLists;
                    ChooseFromList cfl4 = cflCollection4.Item(cflEvent.ChooseFromListUID);
                    try
                    {
                        Conditions cfl_OMOR_QCTestOperationConditions = null;

                        if (ManufacturingOrderContextMenuInitializer.QCTestRowNumbersOperations.ContainsKey(FormUID))
                        {
                            int selectedRow = ManufacturingOrderContextMenuInitializer.QCTestRowNumbersOperations[FormUID];
                            if (selectedRow > 0 && selectedRow <= morCFL_OpenQualityControlTestOperation.RoutingOperations.Count)
                            {
                                morCFL_OpenQualityControlTestOperation.RoutingOperations.SetCurrentLine(selectedRow - 1);

                                if ((morCFL_OpenQualityControlTestOperation.RoutingOperations as ChildBeans).IsRowFilled())
                                {
                                    // For a filled operation row, the conditions come from the
                                    // order's DocEntry and that row's U_OprCode.
                                    int morDocEntry = morCFL_OpenQualityControlTestOperation.DocEntry;
                                    string oprCode = morCFL_OpenQualityControlTestOperation.RoutingOperations.U_OprCode;
                                    cfl_OMOR_QCTestOperationConditions = GetOpenQualityControlTestOperationConditions(morDocEntry, oprCode);
                                }
                            }
                        }
                        // The list is cancelled with an operation-specific message in each of
                        // these cases: no row was stored, the row is out of range or empty, or no
                        // tests match.
                        if (cfl_OMOR_QCTestOperationConditions == null || cfl_OMOR_QCTestOperationConditions.Count == 0)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_ManufacturingOrder_ThereAreNoQualityControlTestCreatedForThisOperationInMorMsg");
                            base.SetBubbleEvent(false);
                        }

                        cfl4.SetConditions(cfl_OMOR_QCTestOperationConditions);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(cfl4);
                        Memory.ReleaseComObject(cflCollection4);
                    }
                    break;

                case "CFL_OpenQualityControlTestRawMaterial":

                    var morCFL_QCTest = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Mor) as IManufacturingOrder;
                    (morCFL_QCTest as UIUDOBean).LoadFromForm(form);

                    ChooseFromListCollection cflCollection5 = form.ChooseFromLists;
                    ChooseFromList cfl5 = cflCollection5.Item(cflEvent.ChooseFromListUID);
                    try
                    {
                        Conditions cfl_OMOR_QCTestRawMaterialConditions = null;

                        if (ManufacturingOrderContextMenuInitializer.QCTestRowNumbersRawMaterials.ContainsKey(FormUID))
                        {
                            int selectedRow = ManufacturingOrderContextMenuInitializer.QCTestRowNumbersRawMaterials[FormUID];
                            if (selectedRow > 0 && selectedRow <= morCFL_QCTest.Items.Count)
                            {
                                morCFL_QCTest.Items.SetCurrentLine(selectedRow - 1);

                                if ((morCFL_QCTest.Items as ChildBeans).IsRowFilled())
                                {
                                    int morDocEntry = morCFL_QCTest.DocEntry;
                                    string itemCode = morCFL_QCTest.Items.U_ItemCode;
                                    string itemRevision = morCFL_QCTest.Items.U_Revision;
                                    // Raw material tests are matched by DocEntry and by the item
                                    // and revision of the selected item line.
                                    cfl_OMOR_QCTestRawMaterialConditions = GetOpenQualityControlTestRawMaterialConditions(morDocEntry, itemCode, itemRevision);
                                }
                            }
                        }
                        if (cfl_OMOR_QCTestRawMaterialConditions == null || cfl_OMOR_QCTestRawMaterialConditions.Count == 0)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_ManufacturingOrder_ThereAreNoQualityControlTestCreatedForThisRawMaterialInMorMsg");
                            base.SetBubbleEvent(false);
                        }

                        cfl5.SetConditions(cfl_OMOR_QCTestRawMaterialConditions);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(cfl5);
                        Memory.ReleaseComObject(cflCollection5);
                    }
                    break;

                // The overlay list is handled entirely by OpenOperationOverlayCFL, and the
                // standard list is cancelled.
                case "OprOvlCflN":
                    OpenOperationOverlayCFL(itemEvent);
                    SetBubbleEvent(false);
                    break;

                // Builds the Machines data table from the resource grid rows and shows it in the
                // data selector instead of the standard list.
                case "RscMflC":
                    DataTable dataTable = form.DataSources.DataTables.Item("Machines") as DataTable;
                    // Clearing first means the table holds only rows from this pass. The counter
                    // num then numbers them from 0.
                    dataTable.Rows.Clear();

                    DataTable OprRscGrdDT = form.DataSources.DataTables.Item("OprRscGrdDT") as DataTable;
                    int num = 0;
                    // The clicked grid row's U_LineNum is written to every output row as LineNum.
                    // Each kept row also keeps its own U_LineNum.
                    var lineNum = OprRscGrdDT.GetValue("U_LineNum", itemEvent.Row);

                    // A resource is kept only if four tests pass: it is active ("A") in
                    // @DORBEFEN_ORSC, its type is "M", its code is not empty, and U_Active is not
                    // "N". The check on activity runs one query per grid row.
                    for (int i = 0; i < OprRscGrdDT.Rows.Count; i++)
                    {
                        // ExecuteSimpleQuery reads U_Activity from @DORBEFEN_ORSC where U_RscCode
                        // equals this grid row's code.
                        if (QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSC", "U_Activity",
                            "U_RscCode", OprRscGrdDT.GetValue("U_RscCode", i)) == "A")
                        {
                            var rscType = OprRscGrdDT.GetValue("U_RscType", i);
                            if (rscType != "M") continue;

                            var Code = OprRscGrdDT.GetValue("U_RscCode", i);
                            if (string.IsNullOrEmpty(Code)) continue;

                            var Active = OprRscGrdDT.GetValue("U_Active", i);
                            if (Active == "N") continue;

                            var RscName = OprRscGrdDT.GetValue("RresourceName", i).Trim();
                            var lineNumLocal = OprRscGrdDT.GetValue("U_LineNum", i);
                            // Rows.Add(1) appends one row, which is then filled at index num.
                            // Position is 1-based, so the third kept resource gets num 2 and
                            // Position 3.
                            dataTable.Rows.Add(1);
                            dataTable.SetValue("U_RscCode", num, Code);
                            dataTable.SetValue("U_LineNum", num, lineNumLocal);
                            dataTable.SetValue("LineNum", num, lineNum);
                            dataTable.SetValue("Position", num, num + 1);
                            dataTable.SetValue("RscName", num, RscName);
                            num++;
                        }
                    }
                    DataSelectorForm.FormUid = itemEvent.FormUID;
                    DataSelectorForm.DataTable = dataTable;
                    DataSelectorForm.MultipleSelection = false;
                    DataSelectorForm.Title = Translations.Translation.GetTranslatedMessage("DORBEFEN_RESOURCEMACHINE_CFL_Title");
                    // Only the first three grid columns are visible. The last two keep raw
                    // captions because they stay hidden.
                    DataSelectorForm.GridVisibles = new bool[] { true, true, true, false, false };
                    DataSelectorForm.GridCaptions = new[] { Translations.Translation.GetTranslatedMessage("DORBEFEN_RESOURCECODE_CFL"),
                        Translations.Translation.GetTranslatedMessage("DORBEFEN_RESOURCENAME_CFL"),
                        Translations.Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAYPosition"),
                        "U_LineNum",
                        "Pos"};
                    // The selector opens under the Machines UID, and the standard list is
                    // cancelled.
                    DataSelectorForm.OpenForm("Machines", itemEvent, true);
                    SetBubbleEvent(false);

                    break;

                // Four revision lists, each reading the item of the clicked row from its own line
                // table.
                case "CFL_ItmRev":
                case "CFL_ScrRev":
                case "CFL_CopRev":
                case "CFL_PhaRev":
                    string revisionItemCode = string.Empty;
                    ((Matrix)form.Items.Item(itemEvent.ItemUID).Specific).FlushToDataSource();
                    switch (cflEvent.ChooseFromListUID)
                    {
                        case "CFL_ItmRev":
                            // Row is 1-based and GetValue takes a 0-based offset, hence Row - 1.
                            revisionItemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR3").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                            break;
                        case "CFL_ScrRev":
                            revisionItemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR4").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                            break;
                        case "CFL_CopRev":
                            revisionItemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR1").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                            break;
                        case "CFL_PhaRev":
                            revisionItemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR2").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                            break;
                    }
                    // Revisions are limited to those of the item on the clicked row. Each list
                    // reads its item from its own line table: @DORBEFEN_MOR3, MOR4, MOR1 or MOR2.
                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cflEvent.ChooseFromListUID, revisionItemCode);
                    break;

                case "CFL_MOR_OPR_PRP_WRD_CODE":
                    // Property word codes for the row's U_PrpCode become U_WordCode equal
                    // conditions joined by OR.
                    DataTable RscPropDT = form.DataSources.DataTables.Item("OperPrpDT");
                    // cflEvent.Row is used as the data table row with no offset, unlike the
                    // matrix-based branches.
                    string cfl_code = RscPropDT.GetValue("U_PrpCode", cflEvent.Row);
                    List<string> filterLst_Prp = new List<string>();
                    CTRecordset rec_Prp = API.Queries.Query.TechnologyQueries.GetOperationPropertyWordsCodes("", cfl_code);
                    try
                    {
                        for (int i = 0; i < rec_Prp.RecordCount; i++)
                        {
                            filterLst_Prp.Add(rec_Prp.Fields.Item("U_WordCode").Value);
                            rec_Prp.MoveNext();
                        }
                    }
                    finally
                    {
                        if (rec_Prp != null)
                            rec_Prp.Dispose();
                    }
                    // If no words are found the list is cancelled, though conditions are still set
                    // from the empty array.
                    if (filterLst_Prp.Count == 0)
                        base.SetBubbleEvent(false);

                    form.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(filterLst_Prp.ToArray(), "U_WordCode",
                        BoConditionOperation.co_EQUAL, BoConditionRelationship.cr_OR));
                    break;

                case "CFL_MOR_OPR_RSC_PRP_WRD_CODE":
                    // Works like the operation property list but reads ResPropDT and the resource
                    // property words.
                    DataTable RscPrpDT1 = form.DataSources.DataTables.Item("ResPropDT");
                    string cfl_code1 = RscPrpDT1.GetValue("U_PrpCode", cflEvent.Row);
                    List<string> filterLst_Prp1 = new List<string>();
                    CTRecordset rec_Prp1 = API.Queries.Query.TechnologyQueries.GetResourcePropertyWordsCodes("", cfl_code1);
                    try
                    {
                        for (int i = 0; i < rec_Prp1.RecordCount; i++)
                        {
                            filterLst_Prp1.Add(rec_Prp1.Fields.Item("U_WordCode").Value);
                            rec_Prp1.MoveNext();
                        }
                    }
                    finally
                    {
                        if (rec_Prp1 != null)
                            rec_Prp1.Dispose();
                    }
                    if (filterLst_Prp1.Count == 0)
                        base.SetBubbleEvent(false);

                    form.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(filterLst_Prp1.ToArray(), "U_WordCode",
                        BoConditionOperation.co_EQUAL, BoConditionRelationship.cr_OR));
                    break;

                // Restricts the list to rows whose U_ItemCode is the order's item and whose
                // U_TrsOprCode is the clicked operation row's code.
                case "OprCflPrcl":
                    IManufacturingOrder orderWithRouting1 = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Mor) as IManufacturingOrder;
                    (orderWithRouting1 as UIUDOBean).LoadFromForm(form, "header");

                    string ItemCode1 = orderWithRouting1.U_ItemCode;

                    Form oForm = form;

                    DBDataSources sources = oForm.DataSources.DBDataSources;
                    DBDataSource mor12 = sources.Item("@DORBEFEN_MOR12");
                    // Row is 1-based, so the operation code is read at Row - 1 of @DORBEFEN_MOR12.
                    var operationCode2 = mor12.GetValue("U_OprCode", itemEvent.Row - 1).Trim();

                    try
                    {
                        // Builds two bracketed conditions joined by AND; the second sets no
                        // relationship because it is last. For item I1 and operation OP10 this
                        // gives (U_ItemCode = I1) AND (U_TrsOprCode = OP10).
                        Conditions cond = CylaLia.Core.Connection.ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);
                        Condition itemCodeCondition = cond.Add();
                        itemCodeCondition.BracketOpenNum = 1;
                        itemCodeCondition.Alias = "U_ItemCode";
                        itemCodeCondition.Operation = BoConditionOperation.co_EQUAL;
                        itemCodeCondition.CondVal = ItemCode1;
                        itemCodeCondition.BracketCloseNum = 1;
                        itemCodeCondition.Relationship = BoConditionRelationship.cr_AND;
                        Condition operationCondition = cond.Add();
                        operationCondition.BracketOpenNum = 1;
                        operationCondition.Alias = "U_TrsOprCode";
                        operationCondition.Operation = BoConditionOperation.co_EQUAL;
                        operationCondition.CondVal = operationCode2;
                        operationCondition.BracketCloseNum = 1;
                        form.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(cond);
                    }
                    finally
                    {
                        // Releases the data source, the collection and the form's DataSources
                        // object. The form itself is not released.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mor12, sources, oForm.DataSources);
                    }

                    break;

                // Filters the sales orders offered for the order.
                case "CFL_15":

                    IManufacturingOrder orderWithRouting = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Mor) as IManufacturingOrder;
                    (orderWithRouting as UIUDOBean).LoadFromForm(form, "header");

                    // When the OADP field U_AprRDRMO equals Y, ignoring case, the list is limited
                    // to confirmed sales orders.
                    bool onlyConfirmed = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty,
                        "OADP", "U_AprRDRMO").Equals("Y", StringComparison.InvariantCultureIgnoreCase);

                    var listOfMorsWithAllRelationsToCurrentMor = new List<int>();
                    (orderWithRouting as API.Documents.ManufacturingOrder.ManufacturingOrder).GetListOfMorsWithAllRelationsToCurrentMor(orderWithRouting.DocEntry, ref listOfMorsWithAllRelationsToCurrentMor);
                    listOfMorsWithAllRelationsToCurrentMor.Add(orderWithRouting.DocEntry);

                    string query = string.Empty;

                    // A DocEntry of 0 switches to matching sales orders by item codes instead of
                    // by related orders.
                    if (orderWithRouting.DocEntry == 0)
                    {
                        // Each code is wrapped in single quotes with embedded quotes doubled, and
                        // null is treated as empty, so it can go into an SQL list. For example,
                        // A'B becomes 'A''B'.
                        Func<string, string> quoteItemCode = code => string.Format("'{0}'", (code ?? string.Empty).Replace("'", "''"));
                        List<string> salesOrderItems = new List<string>();
                        salesOrderItems.Add(quoteItemCode(orderWithRouting.U_ItemCode));
                        // Scrap and coproduct lines follow the order's own item and are added only
                        // when filled.
                        salesOrderItems.AddRange(orderWithRouting.Scraps.Where((p) => ((p as API.Core.ChildBeans).IsRowFilled())).Select((p) => quoteItemCode(p.U_ItemCode)));
                        salesOrderItems.AddRange(orderWithRouting.Coproducts.Where((p) => ((p as API.Core.ChildBeans).IsRowFilled())).Select((p) => quoteItemCode(p.U_ItemCode)));
                        query = API.Queries.Query.TechnologyQueries.GetAvailableSalesOrders(string.Join(",", salesOrderItems));
                    }
                    else
                    {
                        query = API.Queries.Query.TechnologyQueries.GetAvailableSalesOrdersForMORs(listOfMorsWithAllRelationsToCurrentMor);
                    }

                    // The confirmed check is appended as text to the end of the query and refers
                    // to the alias t0.
                    if (onlyConfirmed)query += " AND t0.\"Confirmed\" = 'Y'";

                    // GetSalesOrdersConditions turns the finished query text into the list's
                    // conditions.
                    form.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(GetSalesOrdersConditions(query));
                    break;

                // Bin locations are filtered by the warehouse shown in column col_122 of the
                // focused row of the Items matrix.
                case "CFL_Bin":

                    Items oItems = ((Items)form.Items);
                    Item oItem = (Item)oItems.Item("Items");
                    Matrix oMatrix = oItem.Specific as Matrix;
                    Columns columns = oMatrix.Columns;

                    CellPosition cellFocus = oMatrix.GetCellFocus();
                    // The focused cell's rowIndex is stored in colIndex and used as the row to
                    // read in col_122.
                    int colIndex = cellFocus.rowIndex;

                    SAPbouiCOM.Column colWhsCode = ((SAPbouiCOM.Column)columns.Item("col_122"));
                    SAPbouiCOM.Cell colWhsCodeCellFocus = colWhsCode.Cells.Item(colIndex);
                    EditText colWhsCodeEditText = (EditText)colWhsCodeCellFocus.Specific;

                    var cfls = form.ChooseFromLists;
                    var cfl_BinForToBinLocationProducedItem = cfls.Item(cflEvent.ChooseFromListUID);
                    try
                    {
                        // The warehouse is read from the edit text as currently displayed, not
                        // from a data source.
                        Conditions cflBinConditions = GetBinLocationChooseFromListConditions(colWhsCodeEditText.Value);
                        cfl_BinForToBinLocationProducedItem.SetConditions(cflBinConditions);
                    }
                    finally
                    {
                        // These objects are released in finally whether or not setting the
                        // conditions throws.
                        Memory.ReleaseComObject(cfl_BinForToBinLocationProducedItem);
                        Memory.ReleaseComObject(cfls);
                        Memory.ReleaseComObject(colWhsCodeEditText);
                        Memory.ReleaseComObject(colWhsCodeCellFocus);
                        Memory.ReleaseComObject(cellFocus);
                        Memory.ReleaseComObject(columns);
                        Memory.ReleaseComObject(oMatrix);
                        Memory.ReleaseComObject(oItem);
                        Memory.ReleaseComObject(oItems);
                    }

                    break;

                // Other UIDs are left alone, so their lists open as configured.
                default:
                    break;
            }
        }
    }
}
