/*
 * Narrows, cancels or replaces each Choose From List lookup on the manufacturing order form just
 * before it opens, using the SAP Business One UI API. The method switches on the list UID. Some
 * branches fill a fresh manufacturing order document from the form, query the codes allowed for
 * the current header or line, and give them to the list as conditions. Others fill the static
 * DataSelectorForm settings and open that form instead, then cancel the standard list with
 * SetBubbleEvent(false). Matrix-driven branches read DB data sources at the event row minus one,
 * and several release the COM objects they fetch in finally blocks.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Arguments.Custom.ManufacturingOrder;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Arguments.Custom.ManufacturingOrder.Overlay;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;
using Screen = System.Windows.Forms.Screen;
using MenuItem = System.Windows.Forms.MenuItem;
using IDataRows = SAPbouiCOM.IDataRows;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.ProcessForce.API.Documents.Rtg;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.Core.UI.Services;
using CylaLia.ProcessForce.UI.Forms.Custom.DistributionRules;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.API.Documents.Overlays;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrder.Overlay;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.UI.Events.Custom.SupplyOrders;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Bom;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before a Choose From List opens. For each list UID it decides whether the list
        /// opens with new conditions, is cancelled, or is swapped for another selection form. Lists
        /// whose UID the switch does not name pass through unchanged.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Every branch below reads the form through this member, so it must be set before
                // the switch.
                form = itemEvent.CurrentForm;
                // The cast exposes ChooseFromListUID and Row, which pick the branch and, for grid
                // lookups, the data table row.
                SAPbouiCOM.IChooseFromListEvent oCFLE = (SAPbouiCOM.IChooseFromListEvent)itemEvent.CFL_Event;
                switch (oCFLE.ChooseFromListUID)
                {
                    case "CFLSuppCode":
                        {
                            // A fresh document is filled from the header data source, so the check
                            // below sees the production type as it currently stands on the form.
                            IManufacturingOrder document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                            (document as UIUDOBean).LoadFromForm(form, "header");
                            SAPbouiCOM.ChooseFromList oChooseFromList = form.ChooseFromLists.Item(oCFLE.ChooseFromListUID);

                            // The variable is dynamic because the two branches yield different
                            // types. An outsourcing order limits the list to CardType "S"; any
                            // other order gets a new empty Conditions object, which replaces
                            // conditions left from an earlier opening.
                            dynamic o = document.U_ProdType == API.Enumerators.ProductionType.Outsourcing
                            ? ChooseFromListConditionTools.AddOrConditions(new string[] { "S" }, "CardType")
                            : CylaLia.Core.Connection.ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_Conditions);

                            oChooseFromList.SetConditions(o);
                            break;
                        }
                        
                    case "ParentMorCfl":
                        // When this guard member is set, the lookup is cancelled and no selector
                        // opens.
                        if (updateClickAfterParentCflGuard)
                        {
                            this.SetBubbleEvent(false);
                            break;
                        }
                        IManufacturingOrder doc = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                        (doc as UIUDOBean).LoadFromForm(form);
                        // The returned query text of candidate parent orders is built from this
                        // order's DocEntry and item code, and it is handed to DataSelectorForm as
                        // its data.
                        string mors = API.Queries.Query.TechnologyQueries.GetAvailableParentMors(doc.DocEntry, doc.U_ItemCode);
                        // DataSelectorForm is configured through static members, so every setting
                        // must be assigned before OpenForm, and each opening overwrites what the
                        // previous lookup assigned.
                        DataSelectorForm.AutoCallWhenOneResult = false;
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectionCflTitle");
                        DataSelectorForm.DataTable = mors;
                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.InfoMessage = String.Empty;
                        DataSelectorForm.FormUid = itemEvent.FormUID;

                        // Seven captions, one per grid column in the order given.
                        DataSelectorForm.GridCaptions = new[] {
                                Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorDocEntry"),
                                Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorDocNum"),
                                Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorItemCode"),
                                Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorQuantity"),
                                Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorParentMorDocNum"),
                                Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorParentMorDocEntry"),
                                Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorStatus"),
                              };

                        DataSelectorForm.OpenForm(oCFLE.ChooseFromListUID, itemEvent, true);
                        // Cancelling the event keeps the standard Choose From List from opening
                        // alongside the selector.
                        this.SetBubbleEvent(false);
                        break;
                    case "CFL_OMOR":
                        List<string> bomPhantomsCodes = API.Queries.Query.TechnologyQueries.GetCodesForBomPhantoms(string.Empty);
                        var obligatoryBoms = API.Queries.Query.TechnologyQueries.GetCodesForObsoleteBoms(string.Empty);
                        // Each code becomes a Code not-equal condition joined with AND, so the
                        // list hides every returned code; phantoms P1 and P2 give Code <> P1 AND
                        // Code <> P2.
                        var bomPhantomsChFL = ChooseFromListConditionTools.AddConditions(bomPhantomsCodes.ToArray(), "Code", SAPbouiCOM.BoConditionOperation.co_NOT_EQUAL, SAPbouiCOM.BoConditionRelationship.cr_AND);
                        // The second set repeats the phantom codes and appends the obsolete ones,
                        // so it excludes both groups.
                        var bomObligatoryChFL = ChooseFromListConditionTools.AddConditions(bomPhantomsCodes.Concat(obligatoryBoms.ToArray()).ToArray(), "Code", SAPbouiCOM.BoConditionOperation.co_NOT_EQUAL, SAPbouiCOM.BoConditionRelationship.cr_AND);

                        var oCFL = form.ChooseFromLists.Item(oCFLE.ChooseFromListUID);

                        oCFL.SetConditions(bomPhantomsChFL);
                        oCFL.SetConditions(bomObligatoryChFL);

                        break;
                    case "RtgCodeCFL":

                        IManufacturingOrder documentMor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;

                        (documentMor as UIUDOBean).LoadFromForm(form);
                        var docuSett = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ConfigurationSettings);

                        // Without an item code there is nothing to look routings up for, so the
                        // list is cancelled.
                        if (string.IsNullOrEmpty(documentMor.U_ItemCode))
                        {
                            this.SetBubbleEvent(false);
                            break;
                        }

                        // Routing codes allowed for the order's item and revision, as returned by
                        // GetAvalibleRouting.
                        var availableRoutings = GetAvalibleRouting(documentMor.U_ItemCode, documentMor.U_Revision);

                        // No routing for that item and revision cancels the opening.
                        if (availableRoutings.Count == 0)
                        {
                            this.SetBubbleEvent(false);
                        }

                        var rtgChooseFromList = form.ChooseFromLists.Item(oCFLE.ChooseFromListUID);
                        // Codes are joined with OR on U_RtgCode, so a routing matching any of them
                        // is listed.
                        var conditions = ChooseFromListConditionTools.AddOrConditions(availableRoutings.ToArray(), "U_RtgCode");

                        rtgChooseFromList.SetConditions(conditions);

                        break;
                    case "RscCflC":
                    case "RscCflN":
                        
                        // GetNextSelectedRow returns the first selected matrix row as a one-based
                        // number, or -1 when nothing is selected. Subtracting one gives a data
                        // source offset, so row 3 gives offset 2 and no selection gives -2.
                        int rowIndex = (form.Items.Item("Operation").Specific as SAPbouiCOM.Matrix).GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder) - 1;
                        // Without a selected operation row there is no operation to resolve
                        // resources for, so the lookup is cancelled.
                        if (rowIndex < 0)
                        {
                            this.SetBubbleEvent(false);
                            break;
                        }
                        // The selected row of @DORBEFEN_MOR12 supplies the base order, revision,
                        // routing, routing operation and operation code used to find alternative
                        // resources.
                        SAPbouiCOM.DBDataSource rec = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR12");
                        var baseRtgCode = rec.GetValue("U_BaseRtgCode", rowIndex).Trim();
                        var oprCode = rec.GetValue("U_OprCode", rowIndex).Trim();
                        var baseMorCode = rec.GetValue("U_BaseMorCode", rowIndex).Trim();
                        // This value is not trimmed. Convert.ToInt32 accepts surrounding spaces
                        // but throws FormatException when the value is empty or not a number, and
                        // that exception leaves the method.
                        var baseRtgOprCode = rec.GetValue("U_BaseRtgOprCode", rowIndex);
                        var baseRevCode = rec.GetValue("U_BaseRevCode", rowIndex).Trim();

                        var recordSet = API.Queries.Query.TechnologyQueries.GetAlternativeResourcesGant(string.Empty, baseMorCode, baseRevCode, Convert.ToInt32(baseRtgOprCode), baseRtgCode, oprCode);
                        // If the routing operation defines no alternative resources, the list
                        // falls back to all resources linked to the operation code in @DORBEFEN_OPR2.
                        if (recordSet.RecordCount == 0)
                        {
                            // The empty first result is released before the variable is pointed at
                            // the fallback query's recordset.
                            recordSet.CleanMemory();
                            QueryManager qM = new QueryManager();
                            qM.SimpleTableName = "@DORBEFEN_OPR2";
                            qM.SetSimpleResultFields("U_RscCode");
                            qM.SetSimpleWhereFields("U_OprCode");
                            // Returns U_RscCode of every @DORBEFEN_OPR2 row whose U_OprCode equals
                            // the operation code.
                            recordSet = qM.ExecuteSimpleParameters(string.Empty, oprCode);

                        }
                        List<string> alternativeResCodesList = new List<string>();
                        // Whichever query produced the recordset, reading restarts at its first
                        // row and collects trimmed resource codes until EoF.
                        recordSet.MoveFirst();
                        while (!recordSet.EoF)
                        {
                            alternativeResCodesList.Add(recordSet.Fields.Item("U_RscCode").Value.Trim());
                            recordSet.MoveNext();
                        }
                        recordSet.CleanMemory();

                        List<string> resourceCodes = new List<string>();
                        // The collected codes are narrowed to resources in @DORBEFEN_ORSC whose
                        // U_Activity is "A". The code list goes through GenerateSqlInStatment as
                        // the U_RscCode parameter.
                        QueryManager qm = new QueryManager();
                        qm.SimpleTableName = "@DORBEFEN_ORSC";
                        qm.SetSimpleWhereFields("U_Activity", "U_RscCode");
                        qm.SetSimpleResultFields("U_RscCode");
                        // The using block disposes the recordset after the loop, which walks
                        // RecordCount rows with MoveNext.
                        using (var resRecordSet = qm.ExecuteSimpleParameters("", "A", QueryManager.GenerateSqlInStatment(alternativeResCodesList)))
                            for (int i = 0; i < resRecordSet.RecordCount; i++)
                            {
                                resourceCodes.Add(resRecordSet.Fields.Item(0).Value.ToString());
                                resRecordSet.MoveNext();
                            }

                        // Only codes that pass both steps are listed, OR-joined on U_RscCode. For
                        // example, alternatives R1, R2 and R3 of which only R1 and R3 have
                        // U_Activity "A" leave R1 and R3.
                        form.ChooseFromLists.Item(oCFLE.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddOrConditions(resourceCodes.ToArray(), "U_RscCode"));
                        break;
                    case "CFLOcrCodeH":
                    case "CFLOcrCodeI":
                    case "CFLOcrCodeC":
                    case "CFLOcrCodeS":
                    case "CFLOcrCodeR":
                        {
                            // When UseMultiDimensions returns 0, these five lookups are served by
                            // a custom selection form for the clicked row and the standard list is
                            // cancelled. Any other value lets the standard list open unchanged.
                            if (API.Documents.DistributionRules.DistributionRules.UseMultiDimensions() == 0)
                            {
                                OpenSelectDistributionRuleForm(oCFLE.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
                                this.SetBubbleEvent(false, "");
                            }
                            break;
                        }
                    case "OprOvlCflN":
                        // OpenOperationOverlayCFL handles the selection, and the standard list is
                        // cancelled right after.
                        OpenOperationOverlayCFL(itemEvent);
                        this.SetBubbleEvent(false);
                        break;

                    case "RscMflC":
                        // Machines is emptied on each opening, so rows from an earlier lookup do
                        // not carry over.
                        var machineDatatable = form.DataSources.DataTables.Item("Machines");
                        machineDatatable.Rows.Clear();
                        var oprRscGrdDT = form.DataSources.DataTables.Item("OprRscGrdDT");
                        // pos counts the rows written to Machines, independent of the grid row
                        // index i.
                        int pos = 0;
                        // Line number of the clicked grid row; it is written to LineNum of every
                        // machine row.
                        var ULINum = oprRscGrdDT.GetValue("U_LineNum", itemEvent.Row);
                        for (var i = 0; i < oprRscGrdDT.Rows.Count; i++)
                        {

                            // One database query per grid row reads U_Activity of that row's
                            // resource in @DORBEFEN_ORSC, and only "A" lets the row continue.
                            if (QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_ORSC", "U_Activity", "U_RscCode", oprRscGrdDT.GetValue("U_RscCode", i)) == "A")
                            {
                                var rscType = oprRscGrdDT.GetValue("U_RscType", i);
                                // The row must also have U_RscType "M", a non-empty U_RscCode and
                                // a U_Active other than "N" before it is copied.
                                if (rscType == "M")
                                {
                                    var rscCode = oprRscGrdDT.GetValue("U_RscCode", i);
                                    if (!string.IsNullOrEmpty((string)rscCode))
                                    {
                                        var active = oprRscGrdDT.GetValue("U_Active", i);
                                        if (active != "N")
                                        {
                                            var RresourceName = oprRscGrdDT.GetValue("RresourceName", i).Trim();
                                            var U_Position = oprRscGrdDT.GetValue("U_LineNum", i);
                                            // The appended row is filled at index pos, which is
                                            // its index because the table was emptied above.
                                            machineDatatable.Rows.Add();

                                            machineDatatable.SetValue("U_RscCode", pos, rscCode);
                                            machineDatatable.SetValue("U_LineNum", pos, U_Position);
                                            machineDatatable.SetValue("LineNum", pos, ULINum);
                                            // Position is one-based. If grid rows 1 and 3 pass the
                                            // filters, they become machine rows 0 and 1 with
                                            // Position 1 and 2.
                                            machineDatatable.SetValue("Position", pos, pos + 1);
                                            machineDatatable.SetValue("RscName", pos, RresourceName);

                                            pos++;
                                        }
                                    }
                                }
                            }
                        }

                        DataSelectorForm.FormUid = itemEvent.FormUID;
                        DataSelectorForm.DataTable = machineDatatable;
                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_RESOURCEMACHINE_CFL_Title");
                        // Five flags for five columns: code, name and position are shown, and the
                        // last two are hidden.
                        DataSelectorForm.GridVisibles = new[] { true, true, true, false, false };
                        DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_RESOURCECODE_CFL"), Translation.GetTranslatedMessage("DORBEFEN_RESOURCENAME_CFL"),
                    Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAYPosition"), "U_LineNum","Pos"};

                        // The selector opens with "Machines" as its identifier, and the standard
                        // list is cancelled.
                        DataSelectorForm.OpenForm("Machines", itemEvent, true);
                        this.SetBubbleEvent(false);
                        break;
                    case "CFL_ItmRev":
                    case "CFL_ScrRev":
                    case "CFL_CopRev":
                    case "CFL_PhaRev":
                        {
                            string itemCode = string.Empty;
                            // The matrix is reached through dynamic so FlushToDataSource can be
                            // called without a cast. Flushing first makes the DB data sources hold
                            // the values typed into the matrix before they are read.
                            dynamic tempForm = (dynamic)form.Items.Item(itemEvent.ItemUID).Specific;
                            tempForm.FlushToDataSource();
                            // Each revision lookup reads the item code from its own line table at
                            // the matrix row minus one: CFL_ItmRev reads @DORBEFEN_MOR3,
                            // CFL_ScrRev MOR4, CFL_CopRev MOR1 and CFL_PhaRev MOR2.
                            switch (oCFLE.ChooseFromListUID)
                            {
                                case "CFL_ItmRev":
                                    itemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR3")
                                           .GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                                    break;
                                case "CFL_ScrRev":
                                    itemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR4")
                                       .GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                                    break;
                                case "CFL_CopRev":
                                    itemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR1")
                                    .GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                                    break;
                                case "CFL_PhaRev":
                                    itemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR2")
                                   .GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                                    break;
                            }
                            // The helper limits the revision list to the item code resolved above.
                            Helpers.ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, oCFLE.ChooseFromListUID, itemCode);
                        }
                        break;
                    case "CFL_MOR_OPR_PRP_WRD_CODE":
                        var oprPrpDT = form.DataSources.DataTables.Item("OperPrpDT");
                        // The property code is read from OperPrpDT at the row the list event
                        // reports, without the minus one used for matrix rows.
                        string prpCode = oprPrpDT.GetValue("U_PrpCode", oCFLE.Row);
                        List<string> wrdCodes1 = new List<string>();
                        using (var recSet = API.Queries.Query.TechnologyQueries.GetOperationPropertyWordsCodes("", prpCode))
                            for (int i = 0; i < recSet.RecordCount; i++)
                            {
                                wrdCodes1.Add(recSet.Fields.Item("U_WordCode").Value);
                                recSet.MoveNext();
                            }
                        // A property with no word codes cancels the opening.
                        if (wrdCodes1.Count == 0)
                        {
                            this.SetBubbleEvent(false);
                        }

                        // Each word code becomes a U_WordCode equality condition joined with OR.
                        form.ChooseFromLists.Item(oCFLE.ChooseFromListUID)
                            .SetConditions(ChooseFromListConditionTools.AddConditions(
                            wrdCodes1.ToArray(), "U_WordCode",
                            SAPbouiCOM.BoConditionOperation.co_EQUAL,
                            SAPbouiCOM.BoConditionRelationship.cr_OR));
                        break;
                    case "CFL_MOR_OPR_RSC_PRP_WRD_CODE":
                        var rscPrpDT = form.DataSources.DataTables.Item("ResPropDT");
                        // Same pattern as the operation property lookup, but the property code
                        // comes from ResPropDT and the words from the resource property query.
                        string rscPrpCode = rscPrpDT.GetValue("U_PrpCode", oCFLE.Row);
                        List<string> rscPrpWrds = new List<string>();
                        using (var recSet = API.Queries.Query.TechnologyQueries.GetResourcePropertyWordsCodes("", rscPrpCode))
                            for (int i = 0; i < recSet.RecordCount; i++)
                            {
                                rscPrpWrds.Add(recSet.Fields.Item("U_WordCode").Value);
                                recSet.MoveNext();
                            }
                        if (rscPrpWrds.Count == 0)
                        {
                            this.SetBubbleEvent(false);
                        }

                        form.ChooseFromLists.Item(oCFLE.ChooseFromListUID)
                            .SetConditions(ChooseFromListConditionTools.AddConditions(
                            rscPrpWrds.ToArray(), "U_WordCode",
                            SAPbouiCOM.BoConditionOperation.co_EQUAL,
                            SAPbouiCOM.BoConditionRelationship.cr_OR));
                        break;
                    case "OprCflPrcl":
                        var documentPrcl = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                        (documentPrcl as UIUDOBean).LoadFromForm(form, "header");

                        var dataSources = form.DataSources;
                        var dbDataSources = dataSources.DBDataSources;
                        SAPbouiCOM.DBDataSource docMorRow = dbDataSources.Item("@DORBEFEN_MOR12");

                        // Both values come from the clicked operation row in @DORBEFEN_MOR12, read
                        // at row minus one.
                        string prclBaseMorCode = docMorRow.GetValue("U_BaseMorCode", itemEvent.Row - 1).Trim();
                        string trsOprCode = docMorRow.GetValue("U_OprCode", itemEvent.Row - 1).Trim();

                        try
                        {
                            // The conditions are built by hand as two bracketed terms joined with
                            // AND: U_ItemCode equals the base order code, and U_TrsOprCode equals
                            // the operation code.
                            SAPbouiCOM.Conditions oCons = (SAPbouiCOM.Conditions)CylaLia.Core.Connection.ConnectionHolder.Application
                                .CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_Conditions);


                            SAPbouiCOM.Condition oCon2 = oCons.Add();

                            oCon2.BracketOpenNum = 1;
                            oCon2.Alias = "U_ItemCode";
                            oCon2.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                            oCon2.CondVal = prclBaseMorCode;
                            oCon2.BracketCloseNum = 1;
                            // The relationship on the first condition joins it to the next one, so
                            // the last condition needs none.
                            oCon2.Relationship = SAPbouiCOM.BoConditionRelationship.cr_AND;



                            SAPbouiCOM.Condition oCon = oCons.Add();
                            oCon.BracketOpenNum = 1;
                            oCon.Alias = "U_TrsOprCode";
                            oCon.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                            oCon.CondVal = trsOprCode;
                            oCon.BracketCloseNum = 1;

                            form.ChooseFromLists.Item(oCFLE.ChooseFromListUID).SetConditions(oCons);
                        }
                        finally
                        {
                            // The data source COM objects fetched above are released whether or
                            // not setting the conditions succeeded.
                            Memory.ReleaseComObject(new object[] { docMorRow, dbDataSources, dataSources });
                        }
                        break;
                    case "CFL_15":
                        {
                            var document1 = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                            (document1 as UIUDOBean).LoadFromForm(form, "header");
                            // The confirmed-only filter applies when the OADP field U_AprRDRMO
                            // holds "Y" in any letter case.
                            var needConfirmSO = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OADP", "U_AprRDRMO").Equals("Y", StringComparison.InvariantCultureIgnoreCase);

                            List<int> listOfMors = new List<int>();
                            // A saved order, with DocEntry above 0, collects the orders related to
                            // it through GetListOfMorsWithAllRelationsToCurrentMor and then adds
                            // itself.
                            if (document1.DocEntry > 0)
                            {
                                (document1 as API.Documents.ManufacturingOrder.ManufacturingOrder).GetListOfMorsWithAllRelationsToCurrentMor(document1.DocEntry, ref listOfMors);
                                listOfMors.Add(document1.DocEntry);
                            }

                            // An unsaved order with DocEntry 0 looks sales orders up by the item
                            // codes from GetItemCodesToSalesOrder; a saved one uses the collected
                            // order list.
                            var availableSalesOrdersQuery = document1.DocEntry == 0
                            ? API.Queries.Query.TechnologyQueries.GetAvailableSalesOrders(GetItemCodesToSalesOrder(document1))
                            : API.Queries.Query.TechnologyQueries.GetAvailableSalesOrdersForMORs(listOfMors);

                            if (needConfirmSO)
                            {
                                // The query text is extended with a confirmed-only filter, so it
                                // must already end where an AND clause can follow.
                                availableSalesOrdersQuery += ""
                                                  + " AND t0.\"Confirmed\" = 'Y'"
                                                  + "";
                            }

                            // GetSalesOrdersConditions turns the finished query into the list's
                            // conditions.
                            form.ChooseFromLists.Item(oCFLE.ChooseFromListUID).SetConditions(GetSalesOrdersConditions(availableSalesOrdersQuery));

                        }
                        break;

                    case "CFL_Bin":

                        var items = form.Items;
                        var itemsItem = items.Item("Items");
                        var matrix = itemsItem.Specific as SAPbouiCOM.Matrix;

                        // Get the column object from the matrix
                        var columns = matrix.Columns;

                        // The row comes from the cell holding focus in the Items matrix, not from
                        // the event row.
                        SAPbouiCOM.CellPosition cell = matrix.GetCellFocus();

                        int rowIndex1 = cell.rowIndex;
                        // The col_122 value in that row is passed to
                        // GetBinLocationChooseFromListConditions to build the bin conditions.
                        var cell1 = columns.Item("col_122").Cells.Item(rowIndex1);
                        var edit = cell1.Specific as SAPbouiCOM.EditText;
                        var cflCollection = form.ChooseFromLists;
                        var cfl = cflCollection.Item(oCFLE.ChooseFromListUID);
                        try
                        {
                            cfl.SetConditions(GetBinLocationChooseFromListConditions(edit.Value));
                        }
                        finally
                        {
                            // Every COM object obtained in this branch is released, including the
                            // intermediate collections, even if setting the conditions throws.
                            Memory.ReleaseComObject(new object[] { cfl, cflCollection, edit, cell1, cell, columns, matrix, itemsItem, items });
                        }

                        break;

                    case "CFL_WHS":
                        var cflCollection1 = form.ChooseFromLists;
                        var cfl1 = cflCollection1.Item(oCFLE.ChooseFromListUID);
                        try
                        {
                            // The header item code decides which warehouses are offered.
                            IManufacturingOrder documentMor1 = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                            (documentMor1 as UIUDOBean).LoadFromForm(form);

                            List<string> availableWhsCodes = new List<string>();
                            using (var recSet = API.Queries.Query.TechnologyQueries.GetAvailableWarehouses(string.Empty, documentMor1.U_ItemCode))
                                for (int i = 0; i < recSet.RecordCount; i++)
                                {
                                    // Appending an empty string turns the field value into text,
                                    // and a null value into an empty string.
                                    availableWhsCodes.Add(recSet.Fields.Item("WhsCode").Value + "");
                                    recSet.MoveNext();
                                }

                            // Warehouses are OR-joined on WhsCode, so any returned code can be
                            // chosen.
                            cfl1.SetConditions(ChooseFromListConditionTools.AddOrConditions(availableWhsCodes.ToArray(), "WhsCode"));
                        }
                        finally
                        {
                            Memory.ReleaseComObject(new object[] { cfl1, cflCollection1 });
                        }
                        break;

                    case "CFL_10":
                        var cflCollection2 = form.ChooseFromLists;
                        var cfl3 = cflCollection2.Item(oCFLE.ChooseFromListUID);
                        try
                        {
                            IManufacturingOrder docMor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;

                            (docMor as UIUDOBean).LoadFromForm(form);
                            docMor.Coproducts.SetCurrentLine(itemEvent.Row - 1);
                            List<string> availableWhs = new List<string>();
                            using (var recSet = API.Queries.Query.TechnologyQueries.GetAvailableWarehouses(string.Empty, docMor.Coproducts.U_ItemCode))
                                for (int i = 0; i < recSet.RecordCount; i++)
                                {
                                    availableWhs.Add(recSet.Fields.Item("WhsCode").Value + "");
                                    recSet.MoveNext();
                                }

                            cfl3.SetConditions(ChooseFromListConditionTools.AddOrConditions(availableWhs.ToArray(), "WhsCode"));
                        }
                        finally
                        {
                            Memory.ReleaseComObject(new object[] { cfl3, cflCollection2 });
                        }
                        break;

                    case "CFL_13":
                        var cflCollection3 = form.ChooseFromLists;
                        var cfl4 = cflCollection3.Item(oCFLE.ChooseFromListUID);
                        try
                        {
                            IManufacturingOrder docMor1 = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;

                            (docMor1 as UIUDOBean).LoadFromForm(form);
                            // Same as the coproduct case, but the scrap line at the clicked row
                            // supplies the item code.
                            docMor1.Scraps.SetCurrentLine(itemEvent.Row - 1);
                            List<string> availableWhs1 = new List<string>();
                            using (var recSet = API.Queries.Query.TechnologyQueries.GetAvailableWarehouses(string.Empty, docMor1.Scraps.U_ItemCode))
                                for (int i = 0; i < recSet.RecordCount; i++)
                                {
                                    availableWhs1.Add(recSet.Fields.Item("WhsCode").Value + "");
                                    recSet.MoveNext();
                                }

                            cfl4.SetConditions(ChooseFromListConditionTools.AddOrConditions(availableWhs1.ToArray(), "WhsCode"));
                        }
                        finally
                        {
                            Memory.ReleaseComObject(new object[] { cfl4, cflCollection3 });
                        }
                        break;

                    case "CFL_12":
                        var cflCollection4 = form.ChooseFromLists;
                        var cfl5 = cflCollection4.Item(oCFLE.ChooseFromListUID);
                        try
                        {
                            IManufacturingOrder docMor2 = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;

                            (docMor2 as UIUDOBean).LoadFromForm(form);
                            // Same pattern on the Items lines: the clicked row minus one selects
                            // the line whose item code limits the warehouses.
                            docMor2.Items.SetCurrentLine(itemEvent.Row - 1);
                            List<string> availableWhs12 = new List<string>();
                            using (var recSet = API.Queries.Query.TechnologyQueries.GetAvailableWarehouses(string.Empty, docMor2.Items.U_ItemCode))
                                for (int i = 0; i < recSet.RecordCount; i++)
                                {
                                    availableWhs12.Add(recSet.Fields.Item("WhsCode").Value + "");
                                    recSet.MoveNext();
                                }

                            cfl5.SetConditions(ChooseFromListConditionTools.AddOrConditions(availableWhs12.ToArray(), "WhsCode"));
                        }
                        finally
                        {
                            Memory.ReleaseComObject(new object[] { cfl5, cflCollection4 });
                        }


                        break;
                }
            }
            catch (Exception)
            {
                // throw; passes the exception on with its original stack trace.
                throw;
            }
        }
    }
}
