/*
 * Intercepts choose-from-list events on the manufacturing order form before the platform opens its
 * own list. It branches on the list's unique ID, and only one branch matches a given ID. Some
 * branches narrow the standard list by giving it Conditions built from queries about the current
 * order, which is read from the form into an IManufacturingOrder entity. Others cancel the
 * standard list with SetBubbleEvent(false) and open the shared DataSelectorForm instead, after
 * setting its data, captions, visibility flags and selection mode. State shared with the rest of
 * the partial class includes the form field, updateClickAfterParentCflGuard and a row number kept
 * by ManufacturingOrderContextMenuInitializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.Pager;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using BoEventTypes = SAPbouiCOM.BoEventTypes;
using Query = CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Common;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events.BaseEvent;
using CylaLia.ProcessForce.UI.Common.EventArgs;
using CylaLia.ProcessForce.API.Documents.QualityControlTest;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each branch that calls SetBubbleEvent(false) stops the platform's list from opening. It
        /// does so either because a data selector takes its place or because there is nothing valid
        /// to choose. Branches that only set conditions let the standard list open with the
        /// narrowed rows.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Stores the event's form in the handler's form field, so the branches below and any
            // helper reading that field work on the form that raised the event.
            form = itemEvent.CurrentForm;
            IChooseFromListEvent cflEvent = itemEvent.CFL_Event;

            try
            {
                // ParentMorCfl is replaced by the data selector, which lists candidate parent
                // orders for this order's DocEntry and item code.
                if (cflEvent.ChooseFromListUID == "ParentMorCfl")
                {
                    // When the guard flag is set, the selector is not opened, but the bubble is
                    // still cancelled below, so no list appears at all.
                    if (!updateClickAfterParentCflGuard)
                    {
                        // An empty order entity is filled from the form's current values, so
                        // unsaved edits on the form are used for the query.
                        var morEntity = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                        ((UIUDOBean)morEntity).LoadFromForm(form);

                        var moreAvailableResourses = Query.TechnologyQueries.GetAvailableParentMors(morEntity.DocEntry, morEntity.U_ItemCode);
                        DataSelectorForm.AutoCallWhenOneResult = false;
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectionCflTitle");
                        DataSelectorForm.DataTable = moreAvailableResourses;
                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.InfoMessage = string.Empty;
                        DataSelectorForm.FormUid = itemEvent.FormUID;
                        // Captions are matched to the result columns by position, so any change to
                        // the column order of GetAvailableParentMors needs the same change to
                        // these seven entries.
                        DataSelectorForm.GridCaptions = new string[]
                        {
                            Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorDocEntry"),
                            Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorDocNum"),
                            Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorItemCode"),
                            Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorQuantity"),
                            Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorParentMorDocNum"),
                            Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorParentMorDocEntry"),
                            Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorStatus")
                        };
                        DataSelectorForm.OpenForm("ParentMorCfl", itemEvent, true);
                    }
                    // Cancels the standard list whether or not the selector was opened.
                    SetBubbleEvent(false);
                }

                // Excludes every code returned for BOM phantoms by chaining Code <> value
                // conditions with AND. For example, phantom codes P1 and P2 give Code <> P1 AND
                // Code <> P2.
                if (cflEvent.ChooseFromListUID == "CFL_OMOR")
                {
                    var phantomConditions = ChooseFromListConditionTools.AddConditions(Query.TechnologyQueries.GetCodesForBomPhantoms(string.Empty).ToArray(), "Code", BoConditionOperation.co_NOT_EQUAL, BoConditionRelationship.cr_AND);
                    form.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(phantomConditions);
                }

                if (cflEvent.ChooseFromListUID == "RtgCodeCFL")
                {
                    // The order is loaded from the form only to read its item code and revision.
                    var morEntity = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    ((UIUDOBean)morEntity).LoadFromForm(form);
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RoutingBean);
                    // Without an item code there are no routings to offer, so the list is not
                    // opened.
                    if (string.IsNullOrEmpty(morEntity.U_ItemCode))
                    {
                        SetBubbleEvent(false);
                        return;
                    }

                    List<string> avalibleRouting = GetAvalibleRouting(morEntity.U_ItemCode, morEntity.U_Revision);

                    // With no routings the list is cancelled, but the conditions below are still
                    // set, from an empty array.
                    if (avalibleRouting.Count == 0)
                        SetBubbleEvent(false);

                    // Builds U_RtgCode = r1 OR U_RtgCode = r2 from the routing codes, so only
                    // routings valid for the item and revision appear.
                    form.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddOrConditions(avalibleRouting.ToArray(), "U_RtgCode"));
                }

                // Resource lists for an operation row offer the row's alternative resources, or
                // the operation's resources as a fallback. Only resources whose U_Activity in
                // @DORBEFEN_ORSC is A are kept.
                if (cflEvent.ChooseFromListUID == "RscCflC" ||
                    cflEvent.ChooseFromListUID == "RscCflN")
                {
                    {
                        // GetNextSelectedRow is 1-based while the data source offset is 0-based.
                        // With no operation row selected the list is not opened.
                        var selectedRow = ((Matrix)form.Items.Item("Operation").Specific).GetNextSelectedRow() - 1;
                        if (selectedRow < 0)
                        {
                            SetBubbleEvent(false);
                            return;
                        }
                        // All five values come from the same row offset of the operation data
                        // source, so they describe one operation line.
                        var dataSources = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR12");
                        string rtgCode = dataSources.GetValue("U_BaseRtgCode", selectedRow).Trim();
                        string oprCode = dataSources.GetValue("U_OprCode", selectedRow).Trim();
                        string morCode = dataSources.GetValue("U_BaseMorCode", selectedRow).Trim();
                        // This value is not trimmed. Convert.ToInt32 accepts surrounding
                        // whitespace, but an empty value throws FormatException, which the catch
                        // at the end rethrows.
                        string rtgOprCode = dataSources.GetValue("U_BaseRtgOprCode", selectedRow);
                        string revCode = dataSources.GetValue("U_BaseRevCode", selectedRow).Trim();
                        var alt = Query.TechnologyQueries.GetAlternativeResourcesGant(
                            string.Empty,
                             morCode,
                             revCode,
                             Convert.ToInt32(rtgOprCode),
                             rtgCode,
                             oprCode);

                        // If the operation has no alternative resources for this order, the
                        // fallback is every resource defined on the operation in @DORBEFEN_OPR2.
                        if (alt.RecordCount == 0)
                        {
                            // Frees the first recordset before alt is pointed at the fallback
                            // query's result.
                            alt.CleanMemory();
                            var qm = new QueryManager
                            {
                                SimpleTableName = "@DORBEFEN_OPR2"
                            };
                            qm.SetSimpleResultFields("U_RscCode");
                            qm.SetSimpleWhereFields("U_OprCode");
                            // Returns U_RscCode from @DORBEFEN_OPR2 for the rows whose U_OprCode
                            // equals the operation code.
                            alt = qm.ExecuteSimpleParameters(string.Empty, oprCode);
                        }

                        var codes = new List<string>();
                        // Moves the cursor back to the first record before reading, then collects
                        // each resource code trimmed.
                        alt.MoveFirst();
                        while (!alt.EoF)
                        {
                            codes.Add(alt.Fields.Item("U_RscCode").Value.ToString().Trim());
                            alt.MoveNext();
                        }

                        alt.CleanMemory();

                        var codes2 = new List<string>();

                        // The second query keeps only the collected codes that have U_Activity = A
                        // in @DORBEFEN_ORSC. For example, with R1 and R2 collected and only R1
                        // marked A, codes2 holds R1 alone.
                        var qm2 = new QueryManager();
                        qm2.SimpleTableName = "@DORBEFEN_ORSC";
                        qm2.SetSimpleWhereFields("U_Activity", "U_RscCode");
                        qm2.SetSimpleResultFields("U_RscCode");
                        using (var aux = qm2.ExecuteSimpleParameters("", "A", QueryManager.GenerateSqlInStatment(codes)))
                        {
                            // Reads by RecordCount and advances the cursor after each row. Values
                            // here are taken from the first field, untrimmed.
                            for (int i = 0; i < aux.RecordCount; i++)
                            {
                                codes2.Add(aux.Fields.Item(0).Value.ToString());
                                aux.MoveNext();
                            }
                        }
                        // The standard list opens restricted to codes2 through U_RscCode OR
                        // conditions.
                        form.ChooseFromLists.Item(cflEvent.ChooseFromListUID)
                            .SetConditions(ChooseFromListConditionTools.AddOrConditions(codes2.ToArray(),
                                "U_RscCode"));
                    }
                }
                else if (cflEvent.ChooseFromListUID == "CFLOcrCodeH" || cflEvent.ChooseFromListUID == "CFLOcrCodeI" ||
                         cflEvent.ChooseFromListUID == "CFLOcrCodeC" || cflEvent.ChooseFromListUID == "CFLOcrCodeS" ||
                         cflEvent.ChooseFromListUID == "CFLOcrCodeR")
                {
                    // Applies only when multiple dimensions are off, meaning UseMultiDimensions
                    // returns 0. The handler then opens its own distribution rule selector for the
                    // event row and cancels the standard list. Otherwise the standard list opens
                    // unchanged.
                    if (CylaLia.ProcessForce.API.Documents.DistributionRules.DistributionRules.UseMultiDimensions() == 0)
                    {
                        OpenSelectDistributionRuleForm(cflEvent.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
                        SetBubbleEvent(false, string.Empty);
                    }
                }

                // The operation overlay list is replaced by the helper's own selector.
                if (cflEvent.ChooseFromListUID == "OprOvlCflN")
                {
                        OpenOperationOverlayCFL(itemEvent);
                        SetBubbleEvent(false);
                }
                else if (cflEvent.ChooseFromListUID == "RscMflC")
                {
                    // RscMflC fills the form's Machines table from the operation resource grid,
                    // then shows it in the data selector.
                    DataTable filterdDT = form.DataSources.DataTables.Item("Machines");
                    // Cleared on each opening so rows from an earlier opening don't remain.
                    filterdDT.Rows.Clear();

                    DataTable allMachinesForOperationPos = form.DataSources.DataTables.Item("OprRscGrdDT");

                    int newRowCounter = 0;
                    // The grid's line number at the event row is written into the LineNum column
                    // of every produced row.
                    object selectedLineNum = allMachinesForOperationPos.GetValue("U_LineNum", itemEvent.Row);

                    for (int i = 0; i < allMachinesForOperationPos.Rows.Count; i++)
                    {
                        // Runs one query per grid row to read that resource's U_Activity. A row is
                        // kept only if the activity is A, the type is M, the code is non-empty and
                        // U_Active is not N, so an empty U_Active passes.
                        if (QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSC", "U_Activity", "U_RscCode", allMachinesForOperationPos.GetValue("U_RscCode", i)) == "A")
                        {
                            var resourceType = allMachinesForOperationPos.GetValue("U_RscType", i);
                            if (resourceType == "M")
                            {
                                var resourceCode = allMachinesForOperationPos.GetValue("U_RscCode", i);
                                if (!string.IsNullOrEmpty(resourceCode))
                                {
                                    var active = allMachinesForOperationPos.GetValue("U_Active", i);
                                    if (active != "N")
                                    {
                                        var resourceMachineName = allMachinesForOperationPos.GetValue("RresourceName", i).Trim();
                                        var lineNum = allMachinesForOperationPos.GetValue("U_LineNum", i);
                                        // newRowCounter indexes the target table separately from
                                        // i, so skipped grid rows leave no gaps. Position is
                                        // 1-based: if grid rows 0 and 2 pass, they become rows 0
                                        // and 1 with Position 1 and 2.
                                        filterdDT.Rows.Add();
                                        filterdDT.SetValue("U_RscCode", newRowCounter, resourceCode);
                                        filterdDT.SetValue("U_LineNum", newRowCounter, lineNum);
                                        filterdDT.SetValue("LineNum", newRowCounter, selectedLineNum);
                                        filterdDT.SetValue("Position", newRowCounter, newRowCounter + 1);
                                        filterdDT.SetValue("RscName", newRowCounter, resourceMachineName);
                                        newRowCounter++;
                                    }
                                }
                            }
                        }
                    }
                    DataSelectorForm.FormUid = itemEvent.FormUID;
                    DataSelectorForm.DataTable = filterdDT;
                    DataSelectorForm.MultipleSelection = false;
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_RESOURCEMACHINE_CFL_Title");
                    // The flags and captions apply by position to the five columns of Machines.
                    // The last two columns are hidden.
                    DataSelectorForm.GridVisibles = new bool[5]
                    {
                    true,
                    true,
                    true,
                    false,
                    false
                    };
                    DataSelectorForm.GridCaptions = new string[5]
                    {
                        Translation.GetTranslatedMessage("DORBEFEN_RESOURCECODE_CFL"),
                        Translation.GetTranslatedMessage("DORBEFEN_RESOURCENAME_CFL"),
                        Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAYPosition"),
                        "U_LineNum",
                        "Pos"
                    };
                    DataSelectorForm.OpenForm("Machines", itemEvent, true);
                    SetBubbleEvent(false);
                }
                else if (cflEvent.ChooseFromListUID == "CFL_ItmRev" || cflEvent.ChooseFromListUID == "CFL_ScrRev" ||
                         cflEvent.ChooseFromListUID == "CFL_CopRev" || cflEvent.ChooseFromListUID == "CFL_PhaRev")
                {
                    // Revision lists show the revisions of the row's item, with a translated
                    // status text. The list is narrowed when the cell already holds text.
                    string par5 = string.Empty;

                    var revisionItems = itemEvent.CurrentForm.Items;
                    var revisionItem = revisionItems.Item(itemEvent.ItemUID);
                    var revisionMatrix = revisionItem.Specific as Matrix;
                    // Reads the text typed in the cell, then releases the COM objects used to
                    // reach it straight away.
                    var revisionEdit = revisionMatrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row) as EditText;
                    string revision = revisionEdit.Value;
                    Memory.ReleaseComObject(revisionEdit, revisionMatrix, revisionItem, revisionItems);

                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_BOMREVISIONLIST");

                    // MSSQL uses bracketed names and an N'' literal, and every other database type
                    // uses quoted identifiers. In both, {0}-{3} are the translated status labels,
                    // {4} is the item code with single quotes doubled, and {5} is the optional
                    // revision filter.
                    string query = "";
                    if (CylaLia.Core.Connection.ConnectionHolder.DbType == DatabaseType.MSSQL)
                    {
                        query = "select t0.U_Code ,T0.U_Description , CASE when t0.U_Status ='ACT' then '{0}'when t0.U_Status ='BPO' then '{1}' when t0.U_Status ='ENG' then '{2}' when t0.U_Status ='OBS' then '{3}' end from [@DORBEFEN_IDT1] t0 inner join [@DORBEFEN_OIDT] t1 on t0.Code=t1.Code where t1.U_ItemCode=N'{4}' {5}";
                    }
                    else
                    {
                        query = "SELECT t0.\"U_Code\", T0.\"U_Description\", CASE WHEN t0.\"U_Status\" = 'ACT' THEN '{0}' WHEN t0.\"U_Status\" = 'BPO' THEN '{1}' WHEN t0.\"U_Status\" = 'ENG' THEN '{2}' WHEN t0.\"U_Status\" = 'OBS' THEN '{3}' END \"Status\" FROM \"@DORBEFEN_IDT1\" t0 INNER JOIN \"@DORBEFEN_OIDT\" t1 ON t0.\"Code\" = t1.\"Code\" WHERE t1.\"U_ItemCode\" = n'{4}' {5}";
                    }
                    string itemcode = "";

                    ((Matrix)form.Items.Item(itemEvent.ItemUID).Specific).FlushToDataSource();

                    // The matrix above is flushed first so the data source holds the current cell
                    // values. The matrix Row is 1-based, so Row 3 reads data source offset 2. Each
                    // list reads its own child table: ItmRev from MOR3, ScrRev from MOR4, CopRev
                    // from MOR1 and PhaRev from MOR2.
                    switch (cflEvent.ChooseFromListUID)
                    {
                        case "CFL_ItmRev":
                            itemcode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR3").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                            break;
                        case "CFL_ScrRev":
                            DBDataSource tmp = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR4");
                            itemcode = tmp.GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                            break;
                        case "CFL_CopRev":
                            itemcode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR1").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                            break;
                        case "CFL_PhaRev":
                            itemcode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR2").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                            break;
                    }

                    // The values the selector needs are copied into event args here because
                    // itemEvent is a ref parameter, which a lambda cannot capture.
                    DataSelectotEventArgs evargs = new DataSelectotEventArgs(itemEvent.ColUID, itemEvent.FormUID, itemEvent.Row, cflEvent.ChooseFromListUID, form.UniqueID, form.UniqueID, true, itemEvent.FormTypeEx, itemEvent.ItemUID);
                    // The task is only created here. It is started after SetBubbleEvent(false), so
                    // the event is cancelled before the selector is opened.
                    Task scr = new Task(() =>
                    {
                        if (!string.IsNullOrEmpty(revision))
                        {
                            // Two cases apply. If the typed text is an existing revision code with
                            // this item as U_ParentItemCode, the exists branch passes every row
                            // and the full list is shown. Otherwise only codes starting with the
                            // text are kept. For example, typing A that is not such a code shows
                            // A1 and A2. HANA concatenates with ||, and other databases use +.
                            par5 = string.Format("and ((\"U_Code\" like {0}{2}'%' and not exists (select \"U_Code\" from \"@DORBEFEN_IDT1\" where \"U_ParentItemCode\"={1} and \"U_Code\"={0} )) or (exists (select \"U_Code\" from \"@DORBEFEN_IDT1\" where \"U_ParentItemCode\"={1} and \"U_Code\"={0} ) )) ",
                                Parameters.ParseParameter(revision),
                                Parameters.ParseParameter(itemcode),
                                ConnectionHolder.DbType == DatabaseType.HANADB ? "||" : "+");
                        }

                        // The selector receives SQL text rather than a recordset, built from the
                        // dialect template chosen above.
                        DataSelectorForm.DataTable = String.Format(query, Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusACT"), Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusBPO"), Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusENG"), Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusOBS"), itemcode.Replace("'", "''"), par5);
                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.InfoMessage = string.Empty;
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.GridCaptions = new string[]
                        {
                             Translation.GetTranslatedMessage("DORBEFEN_IDT_Code"),
                             Translation.GetTranslatedMessage("DORBEFEN_IDT_Description"),
                             Translation.GetTranslatedMessage("DORBEFEN_IDT_Stamanatus")
                        };
                        // Opens with the captured args rather than the ref event.
                        DataSelectorForm.OpenForm(evargs.Type, evargs, true);
                    });

                    SetBubbleEvent(false);
                    scr.Start();
                }
                else if (cflEvent.ChooseFromListUID == "CFL_MOR_OPR_PRP_WRD_CODE")
                {
                    // The DataTable is indexed directly by cflEvent.Row here, with no -1. The
                    // property code on that row selects its allowed word codes.
                    DataTable oprDT = form.DataSources.DataTables.Item("OperPrpDT");
                    string oprPrpCode = (string)oprDT.GetValue("U_PrpCode", cflEvent.Row);
                    List<string> oprPrpCodesList = new List<string>();

                    using (CTRecordset oprPrpRst = Query.TechnologyQueries.GetOperationPropertyWordsCodes(string.Empty, oprPrpCode))
                        for (int i = 0; i < oprPrpRst.RecordCount; i++)
                        {
                            oprPrpCodesList.Add(oprPrpRst.Fields.Item("U_WordCode").Value);
                            oprPrpRst.MoveNext();
                        }

                    // With no word codes the list is cancelled, but the conditions below are still
                    // set, from an empty array.
                    if (oprPrpCodesList.Count == 0)
                    {
                        this.SetBubbleEvent(false);
                    }
                    // Builds U_WordCode = w1 OR U_WordCode = w2 from the allowed codes.
                    form.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(oprPrpCodesList.ToArray(), "U_WordCode", BoConditionOperation.co_EQUAL, BoConditionRelationship.cr_OR));
                }
                else if (cflEvent.ChooseFromListUID == "CFL_MOR_OPR_RSC_PRP_WRD_CODE")
                {
                    // Same pattern as the operation property branch, but reading ResPropDT and the
                    // resource property word codes.
                    DataTable oprDT = form.DataSources.DataTables.Item("ResPropDT");
                    string oprPrpCode = (string)oprDT.GetValue("U_PrpCode", cflEvent.Row);
                    List<string> oprPrpCodesList = new List<string>();

                    using (CTRecordset oprPrpRst = Query.TechnologyQueries.GetResourcePropertyWordsCodes(string.Empty, oprPrpCode))
                        for (int i = 0; i < oprPrpRst.RecordCount; i++)
                        {
                            oprPrpCodesList.Add(oprPrpRst.Fields.Item("U_WordCode").Value);
                            oprPrpRst.MoveNext();
                        }

                    if (oprPrpCodesList.Count == 0)
                    {
                        this.SetBubbleEvent(false);
                    }
                    form.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(oprPrpCodesList.ToArray(), "U_WordCode", BoConditionOperation.co_EQUAL, BoConditionRelationship.cr_OR));
                }
                else if (cflEvent.ChooseFromListUID == "OprCflPrcl")
                {
                    // Only the header is loaded, because the item code is all that is read from
                    // the entity. The operation code comes from the MOR12 row at Row - 1.
                    IManufacturingOrder mor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    ((UIUDOBean)mor).LoadFromForm(form, "header");
                    string itemCode = mor.U_ItemCode;
                    var formDataSources = form.DataSources;
                    DBDataSources dataSources = formDataSources.DBDataSources;
                    DBDataSource mor12DS = dataSources.Item("@DORBEFEN_MOR12");
                    string oprCode = mor12DS.GetValue("U_OprCode", itemEvent.Row - 1).Trim();
                    try
                    {
                        // The two bracketed conditions give (U_ItemCode = order item) AND
                        // (U_TrsOprCode = row operation). For example, item I1 and operation OP10
                        // leave only entries for that pair.
                        Conditions conditions = (Conditions)ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_Conditions);

                        Condition condition = conditions.Add();
                        condition.BracketOpenNum = 1;
                        condition.Alias = "U_ItemCode";
                        condition.Operation = BoConditionOperation.co_EQUAL;
                        condition.CondVal = itemCode;
                        condition.BracketCloseNum = 1;
                        condition.Relationship = BoConditionRelationship.cr_AND;

                        Condition condition2 = conditions.Add();
                        condition2.BracketOpenNum = 1;
                        condition2.Alias = "U_TrsOprCode";
                        condition2.Operation = BoConditionOperation.co_EQUAL;
                        condition2.CondVal = oprCode;
                        condition2.BracketCloseNum = 1;
                        form.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(conditions);
                    }
                    finally
                    {
                        // COM objects are released in finally, so they are freed even if
                        // SetConditions throws.
                        Memory.ReleaseComObject(mor12DS, dataSources, formDataSources);
                    }
                }
                else if (cflEvent.ChooseFromListUID == "CFL_15")
                {
                    // CFL_15 lists sales orders available to this order and every order related to
                    // it, with multiple selection.
                    IManufacturingOrder mor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    ((UIUDOBean)mor).LoadFromForm(form, "header");

                    // The confirmed-only rule comes from OADP.U_AprRDRMO, compared to Y
                    // case-insensitively.
                    bool ResctrictToConfirmed = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OADP", "U_AprRDRMO").Equals("Y", StringComparison.InvariantCultureIgnoreCase);

                    List<int> mors = new List<int>();
                    ((CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder)mor).GetListOfMorsWithAllRelationsToCurrentMor(mor.DocEntry, ref mors);
                    // The current order is added after its related orders, so it is included even
                    // when it has no relations.
                    mors.Add(mor.DocEntry);

                    string sql = Query.TechnologyQueries.GetAvailableSalesOrdersForMORs(mors);

                    if (ResctrictToConfirmed)
                    {
                        // Appended with AND, so the SQL from GetAvailableSalesOrdersForMORs must
                        // end inside a WHERE clause that exposes alias t0.
                        sql += " AND t0.\"Confirmed\" = 'Y'";
                    }

                    DataSelectorForm.FormUid = itemEvent.FormUID;
                    DataSelectorForm.DataTable = sql;
                    DataSelectorForm.MultipleSelection = true;
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ListOfSalesOrders");
                    // Seven flags, applied by position; the first column is hidden.
                    DataSelectorForm.GridVisibles = new bool[]
                    {
                        false,
                        true,
                        true,
                        true,
                        true,
                        true,
                        true
                    };
                    DataSelectorForm.OpenForm("CFL_15", itemEvent, true);
                    this.SetBubbleEvent(false);
                }
                else if (cflEvent.ChooseFromListUID == "CFL_Bin")
                {
                    // The warehouse is read from column col_122 at the row of the focused cell in
                    // the Items matrix.
                    var items = form.Items;
                    var item = items.Item("Items");
                    Matrix oprCodesMat = item.Specific as Matrix;
                    var cols = oprCodesMat.Columns;
                    var selectedPosition = oprCodesMat.GetCellFocus();
                    int selectedRow = selectedPosition.rowIndex;
                    var selectedCell = cols.Item("col_122").Cells.Item(selectedRow);
                    var _warehouse = (EditText)selectedCell.Specific;
                    try
                    {
                        string whsCode = _warehouse.Value;

                        // If the warehouse is empty, nothing is set and the bubble is not
                        // cancelled, so the standard bin list opens.
                        if (!string.IsNullOrEmpty(whsCode))
                        {
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_BinLocations");
                            // Single quotes in the warehouse code are doubled before it is placed
                            // in the literal.
                            DataSelectorForm.DataTable = $"SELECT \"BinCode\" FROM \"OBIN\" WHERE \"WhsCode\" = '{whsCode.Replace("'", "''")}'";
                            DataSelectorForm.MultipleSelection = false;
                            DataSelectorForm.InfoMessage = string.Empty;
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.GridCaptions = new string[]
                            {
                                    Translation.GetTranslatedMessage("CodeColumnDescription")
                            };
                            DataSelectorForm.OpenForm(itemEvent.CFL_Event.ChooseFromListUID, itemEvent, true);
                            this.SetBubbleEvent(false);
                        }
                    }
                    finally
                    {
                        // The objects are released in finally, in reverse order of acquisition.
                        Memory.ReleaseComObject(_warehouse, selectedCell, selectedPosition, cols, oprCodesMat, item, items);
                    }
                }
                else if (cflEvent.ChooseFromListUID == "CFL_CreateQualityControlTest" || cflEvent.ChooseFromListUID == "CFL_CreateQualityControlTestOperation")
                {
                    // Test protocols are filtered by the order's item code and revision. With none
                    // found, an error is shown and the list is cancelled, though the empty
                    // conditions are still set.
                    var morEntity = UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    ((UIUDOBean)morEntity).LoadFromForm(form);

                    var cfls = form.ChooseFromLists;
                    var cfl = cfls.Item(cflEvent.ChooseFromListUID);
                    try
                    {
                        var conditions = GetTestProtocolConditions(morEntity.U_ItemCode, morEntity.U_Revision);
                        if (conditions.Count == 0)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_MOR_NoMatchingTestProtocolsInfo");
                            this.SetBubbleEvent(false);
                        }
                        cfl.SetConditions(conditions);
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cfl, cfls);
                    }
                    // Returns straight after this branch; nothing after the chain runs for it.
                    return;
                }
                else if (cflEvent.ChooseFromListUID == "CFL_OpenQualityControlTest")
                {
                    var morEntity = UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    ((UIUDOBean)morEntity).LoadFromForm(form);

                    var cfls = form.ChooseFromLists;
                    var cfl = cfls.Item("CFL_OpenQualityControlTest");
                    try
                    {
                        // Conditions come from the order's DocEntry, to list its open quality
                        // control tests.
                        var conditions = GetOpenQualityControlTestConditions(morEntity.DocEntry);
                        if (conditions.Count == 0)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ManufacturingOrder_ThereAreNoQualityControlTestCreatedForThisMorMsg");
                            this.SetBubbleEvent(false);
                        }
                        cfl.SetConditions(conditions);
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cfl, cfls);
                    }
                    return;
                }
                else if (cflEvent.ChooseFromListUID == "CFL_OpenQualityControlTestOperation")
                {
                    var morEntity = UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    ((UIUDOBean)morEntity).LoadFromForm(form);

                    var cfls = form.ChooseFromLists;
                    var cfl = cfls.Item("CFL_OpenQualityControlTestOperation");
                    Conditions conditions = null;
                    try
                    {
                        // The operation row comes from the context menu initializer and is
                        // bounds-checked against RoutingOperations.Count. Out of range, conditions
                        // stays null, the error is shown and SetConditions receives null.
                        if (ManufacturingOrderContextMenuInitializer.CreateQualityControlTestOperationRowNo >= 0 &&
                            ManufacturingOrderContextMenuInitializer.CreateQualityControlTestOperationRowNo < morEntity.RoutingOperations.Count)
                        {
                            // Moving the current line makes U_OprCode read the chosen operation
                            // row.
                            morEntity.RoutingOperations.SetCurrentLine(ManufacturingOrderContextMenuInitializer.CreateQualityControlTestOperationRowNo);
                            var morDocEntry = morEntity.DocEntry;
                            var oprCode = morEntity.RoutingOperations.U_OprCode;

                            conditions = GetOpenQualityControlTestOperationConditions(morDocEntry, oprCode);
                        }
                        if (conditions == null || conditions.Count == 0)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ManufacturingOrder_ThereAreNoQualityControlTestCreatedForThisOperationInMorMsg");
                            this.SetBubbleEvent(false);
                        }
                        cfl.SetConditions(conditions);
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cfl, cfls);
                    }
                    return;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
