/*
 * Narrows or redirects each choose-from-list lookup on the routing form just before it opens. One
 * override reads the event's ChooseFromListUID and tests it against a series of independent
 * if-blocks; the UIDs compared are all different, so at most one block acts. Depending on the
 * lookup, a block switches the grid column alias between code and name search, builds a condition
 * set from the form's data tables or from query results, or cancels the standard list with
 * SetBubbleEvent(false) and opens a custom selection form instead. Only the machine-resource block
 * returns early; the others fall through the remaining checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.MenuEvents;
using CylaLia.Core.UI.Events.UIEvents;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.ProcessForce.API.Documents.Transfer;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.Core.UI;

using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Controls.Userforms;
using CylaLia.ProcessForce.Models.DataWrappers;
using CylaLia.ProcessForce.UI.Events.Custom.Routing.Menu;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.UI.Dialogs;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Custom.MenuEvents.MenuEventsHandler;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Custom.Routing.Item;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    partial class RoutingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Any exception raised in the branches is passed on unchanged to the caller.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cfl = itemEvent.CFL_Event;
                // The code and name lookups share one column, so the alias is switched per
                // opening: CFL_OPR_RSC_CODE makes it search U_RscCode, and CFL_OPR_RSC_NAME makes
                // it search U_RscName.
                if (cfl.ChooseFromListUID == "CFL_OPR_RSC_CODE" || cfl.ChooseFromListUID == "CFL_OPR_RSC_NAME")
                {
                    var form = itemEvent.CurrentForm;
                    ((form.Items.Item("rtgRscGrd").Specific as Grid).Columns.Item(itemEvent.ColUID) as EditTextColumn)
                      .ChooseFromListAlias = cfl.ChooseFromListUID == "CFL_OPR_RSC_CODE" ? "U_RscCode" : "U_RscName";
                }
                // Only machine resources (type "M") already on the operation's resource grid are
                // offered, further filtered through @DORBEFEN_ORSC.
                if (cfl.ChooseFromListUID == "CFL_OPR_RSC_MACH")
                {
                    var form = itemEvent.CurrentForm;
                    DataTable dt = form.DataSources.DataTables.Item("OprRscDT");
                    List<string> availableCodes = new List<string>();
                    // Keeps the codes of rows whose U_RscType is "M" and skips empty codes. For
                    // example, rows (M,"R1"), (L,"R2") and (M,"") yield only ["R1"].
                    for (int row = 0; row < dt.Rows.Count; row++)
                    {
                        var rscType = dt.GetValue("U_RscType", row);
                        if (rscType == "M")
                        {
                            var code = dt.GetValue("U_RscCode", row);
                            if (!string.IsNullOrEmpty(code))
                            {
                                availableCodes.Add(code);
                            }
                        }
                    }
                    // The codes gathered above go into the query as an IN list built by
                    // GenerateSqlInStatment, and only the U_RscCode values that come back become
                    // the allowed set.
                    List<string> availableCodes2 = new List<string>();
                    QueryManager qm = new QueryManager();
                    qm.SimpleTableName = "@DORBEFEN_ORSC";
                    qm.SetSimpleWhereFields(new string[] { "U_Activity", "U_RscCode" });
                    qm.SetSimpleResultFields(new string[] { "U_RscCode" });
                    using (var res = qm.ExecuteSimpleParameters("","A",QueryManager.GenerateSqlInStatment(availableCodes)))
                    {
                        // MoveNext is required on each pass; without it the loop would read the
                        // first record RecordCount times.
                        for (int row = 0; row < res.RecordCount; row++)
                        {
                            availableCodes2.Add(res.Fields.Item(0).Value.ToString());
                            res.MoveNext();
                        }
                    }
                    form.ChooseFromLists.Item(cfl.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(availableCodes2.ToArray(), "U_RscCode"));
                    // Returning here skips the remaining UID checks, which cannot match this UID
                    // anyway.
                    return;
                }
                if (cfl.ChooseFromListUID == "CFL_OPR_OVR_CODE")
                {
                    // The overlay lookup is served by a custom form, and cancelling the bubble
                    // stops the standard list from opening as well.
                    OpenOperationOverlayCFL(itemEvent);
                    SetBubbleEvent(false);
                }
                if (cfl.ChooseFromListUID == "CFL_OPR_PRP_CODE" || cfl.ChooseFromListUID == "CFL_OPR_PRP_NAME")
                {
                    // Collects the property codes of every other row so that a property already
                    // used on the operation cannot be picked twice. The edited row is left out so
                    // its own current value stays selectable. For example, with rows P1, P2 and P3
                    // and row 1 being edited, the list excludes only P1 and P3.
                    List<string> usedCodes = new List<string>();
                    var form = itemEvent.CurrentForm;
                    Grid grid = form.Items.Item("rtgOPrGrd").Specific as Grid;
                    // The event's grid row is converted to a data table index because the loop
                    // below walks data table rows and compares against this index.
                    var row1 = grid.GetDataTableRowIndex(cfl.Row);
                    for (int row = 0; row < grid.DataTable.Rows.Count; row++)
                    {
                        if (row != row1)
                        {
                            usedCodes.Add(grid.DataTable.GetValue("U_PrpCode", row));
                        }
                    }
                    // Each used code becomes a NOT_EQUAL condition and the conditions are joined
                    // with AND, so a candidate is shown only if it differs from all of them.
                    form.ChooseFromLists.Item(cfl.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(usedCodes.ToArray(), "U_OprPrpCode",
                         BoConditionOperation.co_NOT_EQUAL, BoConditionRelationship.cr_AND));
                    (grid.Columns.Item(itemEvent.ColUID) as EditTextColumn)
                         .ChooseFromListAlias = cfl.ChooseFromListUID == "CFL_OPR_PRP_CODE" ? "U_OprPrpCode" : "U_OprPrpName";
                }
                // Follows the same exclusion rule for the resource property grid, with aliases
                // U_RscPrpCode and U_RscPrpName.
                if (cfl.ChooseFromListUID == "CFL_OPR_RSC_PRP_CODE" || cfl.ChooseFromListUID == "CFL_OPR_RSC_PRP_NAME")
                {
                    List<string> usedCodes = new List<string>();
                    var form = itemEvent.CurrentForm;
                    Grid grid = form.Items.Item("rtgRPrGrd").Specific as Grid;
                    var row1 = grid.GetDataTableRowIndex(cfl.Row);
                    for (int row = 0; row < grid.DataTable.Rows.Count; row++)
                    {
                        if (row != row1)
                        {
                            usedCodes.Add(grid.DataTable.GetValue("U_PrpCode", row));
                        }
                    }

                    form.ChooseFromLists.Item(cfl.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(usedCodes.ToArray(), "U_RscPrpCode",
                         BoConditionOperation.co_NOT_EQUAL, BoConditionRelationship.cr_AND));
                    (grid.Columns.Item(itemEvent.ColUID) as EditTextColumn)
                         .ChooseFromListAlias = cfl.ChooseFromListUID == "CFL_OPR_RSC_PRP_CODE" ? "U_RscPrpCode" : "U_RscPrpName";
                }

                if (cfl.ChooseFromListUID == "CFL_OPR_RSC_PRP_WRD_CODE")
                {
                    var form = itemEvent.CurrentForm;
                    var rprdt = form.DataSources.DataTables.Item("OprRPrDT");
                    // The grid row is mapped to its data table row before the property code is
                    // read, so the list follows the row the event reports.
                    Grid grid = form.Items.Item("rtgRPrGrd").Specific as Grid;
                    string prpCode = rprdt.GetValue("U_PrpCode", grid.GetDataTableRowIndex(cfl.Row));
                    List<string> availableCodes = new List<string>();
                    // The allowed words are those returned for the selected row's property code.
                    using (var res = CylaLia.ProcessForce.API.Queries.Query.TechnologyQueries.GetResourcePropertyWordsCodes("", prpCode))
                    {
                        for (int row = 0; row < res.RecordCount; row++)
                        {
                            availableCodes.Add(res.Fields.Item("U_WordCode").Value);
                            res.MoveNext();
                        }
                    }
                    // When the property has no words, the list is cancelled rather than opened
                    // unfiltered. The conditions are still set on the list afterwards.
                    if (availableCodes.Count == 0) SetBubbleEvent(false);
                    form.ChooseFromLists.Item(cfl.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(availableCodes.ToArray(), "U_WordCode"));
                }
                if (cfl.ChooseFromListUID == "CFL_OPR_PRP_WRD_CODE")
                {
                    var form = itemEvent.CurrentForm;
                    var oprdt = form.DataSources.DataTables.Item("OprPrpDT");
                    // The property code is read from OprPrpDT at the row index the event reports.
                    string prpCode = oprdt.GetValue("U_PrpCode", cfl.Row);
                    List<string> availableCodes = new List<string>();
                    using (var res = CylaLia.ProcessForce.API.Queries.Query.TechnologyQueries.GetOperationPropertyWordsCodes("", prpCode))
                    {
                        for (int row = 0; row < res.RecordCount; row++)
                        {
                            availableCodes.Add(res.Fields.Item("U_WordCode").Value);
                            res.MoveNext();
                        }
                    }
                    // Follows the same rule as the resource branch: no words for the property
                    // means the list does not open.
                    if (availableCodes.Count == 0) SetBubbleEvent(false);
                    form.ChooseFromLists.Item(cfl.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(availableCodes.ToArray(), "U_WordCode"));
                }

                if (cfl.ChooseFromListUID == "CFL_Dim6")
                {
                    var form = itemEvent.CurrentForm;

                    // When UseMultiDimensions() returns 0, the distribution rule selection form is
                    // opened and the standard list is cancelled. Any other value lets the standard
                    // list open without added conditions.
                    if (CylaLia.ProcessForce.API.Documents.DistributionRules.DistributionRules.UseMultiDimensions() == 0)
                    {
                        OpenSelectDistributionRuleForm(cfl.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, form, ref itemEvent);
                        SetBubbleEvent(false, "");
                    }
                    else
                    {
                        int dimNum = CylaLia.ProcessForce.API.Documents.DistributionRules.DistributionRules.UseMultiDimensions();
                    }
                }



                // Limits protocols to those whose U_TrsOprCode equals the operation code on the
                // current routing line.
                if (cfl.ChooseFromListUID == "CFL_PROTOCOL_NO")
                {
                    var form = itemEvent.CurrentForm;
                    var formDS = form.DataSources;
                    var dbds = formDS.DBDataSources;
                    var operationDBDS = dbds.Item("@DORBEFEN_RTG1");

                    // The event row is 1-based, while DBDataSource offsets start at 0, so row 3
                    // reads offset 2. Trim removes padding from the stored value.
                    string opercode = operationDBDS.GetValue("U_OprCode", itemEvent.Row - 1).Trim();

                    try
                    {
                        Conditions conditions = CylaLia.Core.Connection.ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);
                        Condition condition = conditions.Add();
                        // The single equality condition sits inside its own open and close
                        // bracket.
                        condition.BracketOpenNum = 1;
                        condition.Alias = "U_TrsOprCode";
                        condition.Operation = BoConditionOperation.co_EQUAL;
                        condition.CondVal = opercode;
                        condition.BracketCloseNum = 1;
                        form.ChooseFromLists.Item(cfl.ChooseFromListUID).SetConditions(conditions);
                    }
                    finally
                    {
                        // Releasing in finally frees these COM references even if creating or
                        // setting the conditions throws.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new[] { operationDBDS, dbds, formDS });
                    }
                }
            }
            catch
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }
    }
}
