/*
 * Narrows or redirects the routing form's choose-from-list lookups before they open, deciding what
 * to do from the lookup's UID. Each branch reads the current form from the event. It then sets the
 * grid column's lookup alias, turns a list of codes into lookup conditions through
 * ChooseFromListConditionTools.AddConditions, or opens a separate selection form and calls
 * SetBubbleEvent(false). The codes come from rows already in the form's data tables or from
 * database queries. The branches are separate if-tests, and only the machine branch returns early.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Helpers;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Documents.DistributionRules;
    using CylaLia.ProcessForce.UI.Forms.Controls;
    using CylaLia.ProcessForce.UI.Forms.Dialogs;
    using CylaLia.ProcessForce.UI.Forms.Teplates;
    using CylaLia.ProcessForce.UI.Forms.Technology.Routing;
    using SAPbouiCOM;
    using System.Collections.Generic;

    internal partial class RoutingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the lookup list is shown, so any conditions and aliases set here apply to
        /// the list the user then sees.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form;
            SAPbouiCOM.ChooseFromListEvent cFLEvent = itemEvent.CFL_Event;

            // Code and name lookups share this branch because only the alias differs between them.
            if (cFLEvent.ChooseFromListUID == "CFL_OPR_RSC_CODE"
                || cFLEvent.ChooseFromListUID == "CFL_OPR_RSC_NAME")
            {
                form = itemEvent.CurrentForm;

                SAPbouiCOM.Grid grid = form.Items.Item("rtgRscGrd").Specific;

                var column = grid.Columns.Item(itemEvent.ColUID) as EditTextColumn;

                // The alias sets which field of the lookup object the typed text is matched
                // against: U_RscCode for the code lookup, U_RscName for the name lookup.
                column.ChooseFromListAlias = cFLEvent.ChooseFromListUID == "CFL_OPR_RSC_CODE"
                    ? "U_RscCode"
                    : "U_RscName";
            }

            if (cFLEvent.ChooseFromListUID == "CFL_OPR_RSC_MACH")
            {
                form = itemEvent.CurrentForm;

                // The machine lookup starts from the resources already on the operation. It keeps
                // the codes of OprRscDT rows whose U_RscType is "M" and skips blank codes.
                var matDT = form.DataSources.DataTables.Item("OprRscDT");

                var codes = new List<string>();

                for (int i = 0; i < matDT.Rows.Count; i++)
                {
                    var rscType = matDT.GetValue("U_RscType", i);

                    if (rscType == "M")
                    {
                        var resourceCode = matDT.GetValue("U_RscCode", i);

                        if (!string.IsNullOrEmpty(resourceCode)) codes.Add(resourceCode);
                    }
                }

                var matCodes = new List<string>();

                var queryManager = new QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_ORSC";
                // The query on @DORBEFEN_ORSC filters on U_Activity and U_RscCode and returns only
                // U_RscCode. The two values after the first argument of ExecuteSimpleParameters
                // are given in that same field order.
                queryManager.SetSimpleWhereFields("U_Activity", "U_RscCode");
                queryManager.SetSimpleResultFields("U_RscCode");

                // The collected codes become an IN list for U_RscCode. For example, machine rows
                // R1 and R2 keep whichever of R1 and R2 the table returns with U_Activity equal to
                // "A".
                using (var recordSet = queryManager.ExecuteSimpleParameters("", "A", QueryManager.GenerateSqlInStatment(codes)))
                {
                    for (int i = 0; i < recordSet.RecordCount; i++)
                    {
                        // The recordset is read by position, and Fields.Item(0) is the single
                        // result field. MoveNext must follow each read, or the same row would be
                        // read again.
                        matCodes.Add(recordSet.Fields.Item(0).Value.ToString());

                        recordSet.MoveNext();
                    }
                }

                // The matching codes are joined as EQUAL tests with OR on U_RscCode, so the lookup
                // lists only those resources.
                form.ChooseFromLists.Item(cFLEvent.ChooseFromListUID).SetConditions
                (
                    ChooseFromListConditionTools.AddConditions
                    (
                        matCodes.ToArray(),
                        "U_RscCode",
                        BoConditionOperation.co_EQUAL,
                        BoConditionRelationship.cr_OR
                    )
                );

                // Returning here skips the remaining UID checks, and none of them match this UID
                // anyway.
                return;
            }

            if (cFLEvent.ChooseFromListUID == "CFL_OPR_OVR_CODE")
            {
                // The overlay lookup is handled by its own form, and bubbling is then turned off
                // for the event.
                OpenOperationOverlayCFL(itemEvent);
                SetBubbleEvent(false);
            }

            if (cFLEvent.ChooseFromListUID == "CFL_OPR_PRP_CODE"
                || cFLEvent.ChooseFromListUID == "CFL_OPR_PRP_NAME")
            {
                var codes = new List<string>();

                form = itemEvent.CurrentForm;

                Grid grid = form.Items.Item("rtgOPrGrd").Specific;

                // The event row is a grid row. GetDataTableRowIndex maps it to the data table row,
                // which need not have the same index, so the row being edited is the one left out
                // below.
                int currentRow = grid.GetDataTableRowIndex(cFLEvent.Row);

                for (int i = 0; i < grid.DataTable.Rows.Count; i++)
                {
                    if (i != currentRow)
                    {
                        codes.Add(grid.DataTable.GetValue("U_PrpCode", i));
                    }
                }

                // Codes used in the other rows become NOT EQUAL tests joined with AND, so each
                // property can appear only once per grid. For example, rows P1, P2 and P3, edited
                // at P2's row, give U_OprPrpCode != P1 AND != P3, which leaves P2 selectable.
                form.ChooseFromLists.Item(cFLEvent.ChooseFromListUID).SetConditions
                (
                    ChooseFromListConditionTools.AddConditions
                    (
                        codes.ToArray(),
                        "U_OprPrpCode",
                        BoConditionOperation.co_NOT_EQUAL,
                        BoConditionRelationship.cr_AND
                    )
                );

                var column = grid.Columns.Item(itemEvent.ColUID) as EditTextColumn;

                column.ChooseFromListAlias = cFLEvent.ChooseFromListUID == "CFL_OPR_PRP_CODE"
                    ? "U_OprPrpCode"
                    : "U_OprPrpName";
            }

            if (cFLEvent.ChooseFromListUID == "CFL_OPR_RSC_PRP_CODE"
                || cFLEvent.ChooseFromListUID == "CFL_OPR_RSC_PRP_NAME")
            {
                var codes = new List<string>();

                form = itemEvent.CurrentForm;

                // This applies the same duplicate filter to the resource property grid and its
                // U_RscPrp fields.
                Grid grid = form.Items.Item("rtgRPrGrd").Specific;

                int currentRow = grid.GetDataTableRowIndex(cFLEvent.Row);

                for (int i = 0; i < grid.DataTable.Rows.Count; i++)
                {
                    if (i != currentRow)
                    {
                        codes.Add(grid.DataTable.GetValue("U_PrpCode", i));
                    }
                }

                form.ChooseFromLists.Item(cFLEvent.ChooseFromListUID).SetConditions
                (
                    ChooseFromListConditionTools.AddConditions
                    (
                        codes.ToArray(),
                        "U_RscPrpCode",
                        BoConditionOperation.co_NOT_EQUAL,
                        BoConditionRelationship.cr_AND
                    )
                );

                var column = grid.Columns.Item(itemEvent.ColUID) as EditTextColumn;

                column.ChooseFromListAlias = cFLEvent.ChooseFromListUID == "CFL_OPR_RSC_PRP_CODE"
                    ? "U_RscPrpCode"
                    : "U_RscPrpName";
            }

            if (cFLEvent.ChooseFromListUID == "CFL_OPR_RSC_PRP_WRD_CODE")
            {
                form = itemEvent.CurrentForm;

                var propDT = form.DataSources.DataTables.Item("OprRPrDT");

                // The property code on the event's row decides which word codes may be chosen.
                string propertyCode = propDT.GetValue("U_PrpCode", cFLEvent.Row);

                var codes = new List<string>();

                // Every word code the query returns for that property is collected as an allowed
                // value.
                using (var recordSet = CylaLia.ProcessForce.API.Queries.Query.TechnologyQueries.GetResourcePropertyWordsCodes("", propertyCode))
                {
                    for (int i = 0; i < recordSet.RecordCount; i++)
                    {
                        codes.Add(recordSet.Fields.Item("U_WordCode").Value);

                        recordSet.MoveNext();
                    }
                }

                // If the property has no words, bubbling is turned off, but the conditions below
                // are still set.
                if (codes.Count == 0) SetBubbleEvent(false);

                form.ChooseFromLists.Item(cFLEvent.ChooseFromListUID).SetConditions
                (
                    ChooseFromListConditionTools.AddConditions
                    (
                        codes.ToArray(),
                        "U_WordCode",
                        BoConditionOperation.co_EQUAL,
                        BoConditionRelationship.cr_OR
                    )
                );
            }

            if (cFLEvent.ChooseFromListUID == "CFL_OPR_PRP_WRD_CODE")
            {
                form = itemEvent.CurrentForm;

                var propDT = form.DataSources.DataTables.Item("OprPrpDT");

                // This mirrors the resource-property word lookup, using the operation property
                // table and its query.
                string propertyCode = propDT.GetValue("U_PrpCode", cFLEvent.Row);

                var codes = new List<string>();

                using (var recordSet = CylaLia.ProcessForce.API.Queries.Query.TechnologyQueries.GetOperationPropertyWordsCodes("", propertyCode))
                {
                    for (int i = 0; i < recordSet.RecordCount; i++)
                    {
                        codes.Add(recordSet.Fields.Item("U_WordCode").Value);

                        recordSet.MoveNext();
                    }
                }

                if (codes.Count == 0) SetBubbleEvent(false);

                form.ChooseFromLists.Item(cFLEvent.ChooseFromListUID).SetConditions
                (
                    ChooseFromListConditionTools.AddConditions
                    (
                        codes.ToArray(),
                        "U_WordCode",
                        BoConditionOperation.co_EQUAL,
                        BoConditionRelationship.cr_OR
                    )
                );
            }

            // The result of UseMultiDimensions decides the path. Zero opens the distribution rule
            // selection form and turns bubbling off, while any other value leaves the standard
            // lookup unchanged.
            if (cFLEvent.ChooseFromListUID == "CFL_Dim6" && DistributionRules.UseMultiDimensions() == 0)
            {
                form = itemEvent.CurrentForm;
                OpenSelectDistributionRuleForm(cFLEvent.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, form, ref itemEvent);
                this.SetBubbleEvent(false, "");
            }
            else if (cFLEvent.ChooseFromListUID == "CFL_Dim6" && DistributionRules.UseMultiDimensions() != 0)
            {
                form = itemEvent.CurrentForm;
            }
            if (cFLEvent.ChooseFromListUID == "CFL_PROTOCOL_NO")
            {
                form = itemEvent.CurrentForm;
                DataSource SourceOprPrpDT = form.DataSources;
                DBDataSources DBMatrixDataSource = SourceOprPrpDT.DBDataSources;
                DBDataSource RoutingOperation1DT = DBMatrixDataSource.Item("@DORBEFEN_RTG1");
                // The event row is 1-based while DBDataSource offsets are 0-based, hence the minus
                // one. The trimmed operation code becomes the only filter value.
                var selectedOprCode = RoutingOperation1DT.GetValue("U_OprCode", itemEvent.Row - 1).Trim();

                try
                {
                    // The condition set is built by hand as one bracketed test, U_TrsOprCode equal
                    // to the selected operation code, so the lookup lists only entries for that
                    // operation.
                    SAPbouiCOM.Conditions conditions = ((SAPbouiCOM.Conditions)(ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_Conditions)));
                    SAPbouiCOM.Condition condition;
                    condition = conditions.Add();
                    condition.BracketOpenNum = 1;
                    condition.Alias = "U_TrsOprCode";
                    condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    condition.CondVal = selectedOprCode;
                    condition.BracketCloseNum = 1;
                    form.ChooseFromLists.Item(cFLEvent.ChooseFromListUID).SetConditions(conditions);
                }
                finally
                {
                    // The three data source COM objects are released in the finally block, even if
                    // setting the conditions throws.
                    Memory.ReleaseComObject(new object[] { RoutingOperation1DT, DBMatrixDataSource, SourceOprPrpDT });
                }
            }
        }
    }
}
