/*
 * Before a choose-from-list opens on the bill of materials technology form, this handler picks a
 * branch by the list's UID and either replaces the list with a custom dialog or prepares it. Grid
 * lists get a ChooseFromListAlias on the clicked column, which sets the field of the chosen record
 * that is written into the cell. Other lists get conditions built from grid data tables, the
 * header data source or database queries. Where a row value is read, the grid row is mostly mapped
 * to its data table row first, and form freezes are undone in finally blocks. Distribution rule
 * lists open a separate selection form when UseMultiDimensions returns zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.UI.Menu.Events;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Menu;
using Conditions = SAPbouiCOM.Conditions;
using CommonQueries;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.Database;
using CylaLia.Core.UI.Traits;
using System.Data;
using CylaLia.ProcessForce.Models;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs for each choose-from-list before event and compares the list UID exactly against
        /// each branch, so an unmatched UID falls through and nothing is done.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;

                // Operation overlay list: the custom overlay is opened first, then false is passed
                // to SetBubbleEvent so the event is marked not to bubble further.
                if (cflEvent.ChooseFromListUID == "OprOvlCflN")
                {
                    OpenOperationOverlayCFL(itemEvent);
                    SetBubbleEvent(false);
                }
                else if (cflEvent.ChooseFromListUID == "RscCflN")
                {
                    // Sets which field of the chosen record is written into the clicked column:
                    // U_RscName here, and U_RscCode, U_OprCode and U_OprName in the next three
                    // branches.
                    Form form = itemEvent.CurrentForm;
                    ((EditTextColumn)((Grid)form.Items.Item(itemEvent.ItemUID).Specific).Columns.Item(itemEvent.ColUID)).ChooseFromListAlias = "U_RscName";
                }
                else if (cflEvent.ChooseFromListUID == "RscCflC")
                {
                    Form form = itemEvent.CurrentForm;
                    ((EditTextColumn)((Grid)form.Items.Item(itemEvent.ItemUID).Specific).Columns.Item(itemEvent.ColUID)).ChooseFromListAlias = "U_RscCode";
                }
                else if (cflEvent.ChooseFromListUID == "OprCflC")
                {
                    Form form = itemEvent.CurrentForm;
                    ((EditTextColumn)((Grid)form.Items.Item(itemEvent.ItemUID).Specific).Columns.Item(itemEvent.ColUID)).ChooseFromListAlias = "U_OprCode";
                }
                else if (cflEvent.ChooseFromListUID == "OprCflN")
                {
                    Form form = itemEvent.CurrentForm;
                    ((EditTextColumn)((Grid)form.Items.Item(itemEvent.ItemUID).Specific).Columns.Item(itemEvent.ColUID)).ChooseFromListAlias = "U_OprName";
                }
                else if (cflEvent.ChooseFromListUID == "OprCflPrcl")
                {
                    // For the test procedure list, the alias is set and the list is also
                    // restricted to records for the header item and for the operation on the
                    // clicked row.
                    Form form = itemEvent.CurrentForm;
                    ((EditTextColumn)((Grid)form.Items.Item(itemEvent.ItemUID).Specific).Columns.Item(itemEvent.ColUID)).ChooseFromListAlias = "U_TestPrclCode";
                    // Freezing stops the form from redrawing while the data sources are read. The
                    // finally block below always unfreezes it.
                    form.Freeze(true);

                    var cflEv = itemEvent.CFL_Event;
                    var dataSources = form.DataSources;
                    var dataTables = dataSources.DataTables;
                    var dbDataSources = dataSources.DBDataSources;
                    var headerDT = dbDataSources.Item("@DORBEFEN_OBOM");
                    var dt1 = dataTables.Item("OprGrdDT");

                    // The event row is a grid row. GetDataTableRowIndex maps it to the OprGrdDT
                    // row, which can differ once the grid is sorted.
                    string operationCode = dt1.GetValue("U_OprCode", ((Grid)form.Items.Item(itemEvent.ItemUID).Specific).GetDataTableRowIndex(cflEv.Row));
                    // Row 0 of the header data source holds the BOM item. Trim removes the padding
                    // that DB data source values can carry, so the equality condition can match.
                    var itemCode = headerDT.GetValue("U_ItemCode", 0).Trim();
                    try
                    {
                        // Builds (U_ItemCode = item) AND (U_TrsOprCode = operation). The
                        // Relationship on the first condition joins it to the second. For example,
                        // with item A100 and operation OP10, only records having both values are
                        // offered.
                        Conditions cons = (Conditions)CylaLia.Core.Connection.ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);
                        var con = cons.Add();
                        con.BracketOpenNum = 1;
                        con.Alias = "U_ItemCode";
                        con.Operation = BoConditionOperation.co_EQUAL;
                        con.CondVal = itemCode;
                        con.BracketCloseNum = 1;
                        con.Relationship = BoConditionRelationship.cr_AND;

                        con = cons.Add();
                        con.BracketOpenNum = 1;
                        con.Alias = "U_TrsOprCode";
                        con.Operation = BoConditionOperation.co_EQUAL;
                        con.CondVal = operationCode;
                        con.BracketCloseNum = 1;

                        // Applies the two-part filter to the list that fired, looked up by its
                        // UID.
                        form.ChooseFromLists.Item(cflEv.ChooseFromListUID).SetConditions(cons);
                    }
                    finally
                    {
                        form.Freeze(false);
                        // Runs in the finally block, so the COM wrappers taken above are released
                        // even when building the conditions throws.
                        Memory.ReleaseComObject(dt1, headerDT, dbDataSources, dataTables, dataSources);
                    }
                }
                else if (cflEvent.ChooseFromListUID == "RscMflC")
                {
                    // Machine resource list: offers only the resources of type M entered on the
                    // operation's resource grid whose U_Activity is A.
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        var resourceGrid = form.DataSources.DataTables.Item("OprRscGrdDT");

                        // Reads data table rows directly, so grid sorting does not matter. For
                        // example, rows (M, R01), (L, R02) and (M, empty) give the list [R01].
                        List<string> mResourceCodes = new List<string>();
                        for (int i = 0; i < resourceGrid.Rows.Count; i++)
                        {
                            var resourceType = resourceGrid.GetValue("U_RscType", i);
                            if (resourceType == "M")
                            {
                                var resourceCode = resourceGrid.GetValue("U_RscCode", i);
                                if (!string.IsNullOrEmpty(resourceCode))
                                {
                                    mResourceCodes.Add(resourceCode);
                                }
                            }
                        }

                        List<string> OnlyMachineResources = new List<string>();
                        // Queries @DORBEFEN_ORSC for U_RscCode. The two where fields are given, in
                        // order, the value A and the IN list built from the collected codes.
                        QueryManager resQueryManager = new QueryManager();
                        resQueryManager.SimpleTableName = "@DORBEFEN_ORSC";
                        resQueryManager.SetSimpleWhereFields(new string[] { "U_Activity", "U_RscCode" });
                        resQueryManager.SetSimpleResultFields(new string[] { "U_RscCode" });

                        using (CTRecordset resourceResultSet = resQueryManager.ExecuteSimpleParameters(string.Empty,
                                                                                new object[] {
                                                                                "A",
                                                                                QueryManager.GenerateSqlInStatment(mResourceCodes)
                                                                                }))
                            for (int i = 0; i < resourceResultSet.RecordCount; i++)
                            {
                                // Field 0 is U_RscCode, the only result field. MoveNext is needed,
                                // or the same record would be read on every pass.
                                OnlyMachineResources.Add(resourceResultSet.Fields.Item(0).Value.ToString());
                                resourceResultSet.MoveNext();
                            }
                        // The returned codes are joined as OR'ed equality conditions on U_RscCode,
                        // so any one of them matches.
                        form.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(OnlyMachineResources.ToArray(),
                                                                                            nameof(ODSCCFLConditions.U_RscCode),
                                                                                            BoConditionOperation.co_EQUAL,
                                                                                            BoConditionRelationship.cr_OR));
                    }
                    finally
                    {
                        // Unfreezes the form even when the query or the condition setup throws.
                        form.Freeze(false);
                    }
                }
                else if (cflEvent.ChooseFromListUID == "CFLOcrCodeR")
                {
                    // Distribution rule list: when UseMultiDimensions returns 0, a selection form
                    // is opened for this list, row and form, and the event is marked not to
                    // bubble. Otherwise nothing is done here.
                    if (CylaLia.ProcessForce.API.Documents.DistributionRules.DistributionRules.UseMultiDimensions() == 0)
                    {
                        OpenSelectDistributionRuleForm(cflEvent.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID);
                        SetBubbleEvent(false, "");
                    }
                }
                else if (cflEvent.ChooseFromListUID == "RscPrpCflWordCode")
                {
                    var form = itemEvent.CurrentForm;
                    // Resource property word list: offers only the word codes linked to the
                    // property code on the clicked row.
                    var dt = form.DataSources.DataTables.Item("ResPropDT");

                    // As in the I/O property branch, the grid row is translated to its data table
                    // row, which can differ after sorting.
                    string code = dt.GetValue("U_PrpCode", ((Grid)form.Items.Item(cflEvent.ItemUID).Specific).GetDataTableRowIndex(cflEvent.Row));

                    List<string> MachinePropertiesWords = new List<string>();
                    // The using statement disposes the recordset. MoveNext advances once per
                    // record, so each word code is collected once.
                    using (var propertiesCodes = TechnologyQueries.GetResourcePropertyWordsCodes(string.Empty, code))
                        for (int i = 0; i < propertiesCodes.RecordCount; i++)
                        {
                            MachinePropertiesWords.Add(propertiesCodes.Fields.Item("U_WordCode").Value);
                            propertiesCodes.MoveNext();
                        }

                    // When no words are found, the event is marked not to bubble, but the
                    // conditions are still set from the empty array below.
                    if (MachinePropertiesWords.Count == 0)
                    {
                        SetBubbleEvent(false);
                    }
                    form.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(MachinePropertiesWords.ToArray(),
                                                                                        nameof(ODSCCFLConditions.U_WordCode),
                                                                                        BoConditionOperation.co_EQUAL,
                                                                                        BoConditionRelationship.cr_OR));
                }
                else if (cflEvent.ChooseFromListUID == "OprPrpCflWordCode")
                {
                    var form = itemEvent.CurrentForm;
                    // Operation property words follow the same pattern, reading the property code
                    // from OperPrpDT at the event row passed directly as the data table index.
                    var dt = form.DataSources.DataTables.Item("OperPrpDT");

                    string code = dt.GetValue("U_PrpCode", cflEvent.Row);

                    List<string> OperationPropertiesWords = new List<string>();
                    using (var propertiesCodes = TechnologyQueries.GetOperationPropertyWordsCodes(string.Empty, code))
                        for (int i = 0; i < propertiesCodes.RecordCount; i++)
                        {
                            OperationPropertiesWords.Add(propertiesCodes.Fields.Item("U_WordCode").Value);
                            propertiesCodes.MoveNext();
                        }

                    if (OperationPropertiesWords.Count == 0)
                    {
                        SetBubbleEvent(false);
                    }
                    form.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(OperationPropertiesWords.ToArray(),
                                                                                        nameof(ODSCCFLConditions.U_WordCode),
                                                                                        BoConditionOperation.co_EQUAL,
                                                                                        BoConditionRelationship.cr_OR));
                }
                else if (cflEvent.ChooseFromListUID == "IOPrpCflWrC")
                {
                    var form = itemEvent.CurrentForm;
                    // Input/output property words follow the same pattern with OBPprpDT. The item
                    // is cast with as, which yields null if the item is not a grid.
                    var dt = form.DataSources.DataTables.Item("OBPprpDT");
                    var grid = form.Items.Item(cflEvent.ItemUID).Specific as Grid;

                    string code = dt.GetValue("U_PrpCode", grid.GetDataTableRowIndex(cflEvent.Row));

                    List<string> IOperationPropertyWordCodes = new List<string>();

                    // The words come from the I/O property query for the code on the mapped row
                    // and are collected the same way as above.
                    using (var propertiesCodes = TechnologyQueries.GetOperationIOPropertyWordsCodes(string.Empty, code))
                        for (int i = 0; i < propertiesCodes.RecordCount; i++)
                        {
                            IOperationPropertyWordCodes.Add(propertiesCodes.Fields.Item("U_WordCode").Value);
                            propertiesCodes.MoveNext();
                        }

                    if (IOperationPropertyWordCodes.Count == 0)
                    {
                        SetBubbleEvent(false);
                    }
                    form.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(IOperationPropertyWordCodes.ToArray(),
                                                                                        nameof(ODSCCFLConditions.U_WordCode),
                                                                                        BoConditionOperation.co_EQUAL,
                                                                                        BoConditionRelationship.cr_OR));
                }
                else if (cflEvent.ChooseFromListUID == "CFL_Dim6")
                {
                    // Handled the same way as CFLOcrCodeR. UseMultiDimensions is called a second
                    // time for the else branch, which does nothing.
                    var form = itemEvent.CurrentForm;
                    if (CylaLia.ProcessForce.API.Documents.DistributionRules.DistributionRules.UseMultiDimensions() == 0)
                    {
                        OpenSelectDistributionRuleForm(cflEvent.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID);
                        SetBubbleEvent(false, "");
                    }
                    else if (CylaLia.ProcessForce.API.Documents.DistributionRules.DistributionRules.UseMultiDimensions() != 0)
                    {

                    }
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows the original exception with its stack trace, so callers
                // see the failure unchanged.
                throw;
            }
        }

    }
}
