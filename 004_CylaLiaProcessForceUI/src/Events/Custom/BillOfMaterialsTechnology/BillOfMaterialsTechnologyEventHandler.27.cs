/*
 * Moves routing data for the bill-of-materials technology form between its database-bound sources
 * and the in-memory tables that its routing grids show. SaveCopyRoutingOperations writes the
 * operations table back for the previously selected routing. It then reloads that table for the
 * newly selected routing and recomputes the overlay sequences. ClearSelectionOnRoutingsTab can
 * write all three routing tables back before emptying them and resetting the grid selections. It
 * stores -1 in the selection holders, which is the same value SaveCopyRoutingOperations treats as
 * no selection.
 */
using CylaLia.ProcessForce.UI.Events.Packages.BillOfMaterialsTechnology;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.UI.Events.Packages.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEvents;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class
        BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        private bool IsStringValueNotEmpty(dynamic value)
        {
            // Because value is dynamic, the string.IsNullOrEmpty overload is bound at runtime; a
            // null value counts as empty, so the method returns false.
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// oldValue and selectedRow are routing row positions, with -1 meaning none. The write-back
        /// must run before the table is cleared, or the edits made for the old routing would be
        /// lost.
        /// </summary>
        private static void SaveCopyRoutingOperations(int selectedRow, int oldValue, Form frm)
        {
            var rtgDBDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM12");
            var rtgDT = frm.DataSources.DataTables.Item("OprGrdDT");
            var oprDBDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");

            if (oldValue != -1)
            {
                // These three columns identify a row when the table is merged into the database
                // source.
                var criKeysT12 = new List<string>()
                                     { "U_RtgCode", "U_OprCode", "U_RtgOprCode" };

                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(rtgDT, rtgDBDS, criKeysT12, "");

            }
            rtgDT.Rows.Clear();

            if (selectedRow != -1)
            {
                var loadPkValues = new Dictionary<string, string>();

                // selectedRow is treated as one-based, so selectedRow 1 reads the routing code at
                // offset 0 of the routing header source.
                loadPkValues.Add("U_RtgCode", oprDBDS.GetValue("U_RtgCode", selectedRow - 1).Trim());

                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(
                    rtgDT,
                    rtgDBDS,
                    loadPkValues, FillOperations);
                // The overlay sequences are derived from the freshly loaded rows, so this call
                // must follow the copy.
                FillDynamiclyOperationOverlaySequence(rtgDT);
            }
        }

        /// <summary>
        /// For each operation that overlays another, writes into OprOverlaySeq the sequence of the
        /// operation it overlays. It reads the table through its XML form.
        /// </summary>
        public static void FillDynamiclyOperationOverlaySequence(DataTable dt)
        {
            try
            {
                var root = System.Xml.Linq.XDocument.Parse(dt.GetAsXML());
                var rows = root.Descendants().Where(p => p.Name.LocalName == "Row" );
                var rowResults = new List<Tuple<string, int, int, int, int, int>>();

                var i = 0;
                foreach (var row in rows)
                {
                    // Rows with a phantom BOM code are skipped. A column's value is the element
                    // that follows its ColumnUid element, and the counter i advances only for the
                    // rows that are kept.
                    if (string.IsNullOrEmpty(((XElement)row.Descendants().FirstOrDefault(p=>p.Name.LocalName =="ColumnUid" && p.Value.Equals("U_PhantomBOMCode")).NextNode).Value))
                    {
                        var opcode = ((XElement)row.Descendants().FirstOrDefault(p=>p.Name.LocalName =="ColumnUid" && p.Value.Equals("U_OprCode")).NextNode).Value;

                        var sequence = 0;
                        Int32.TryParse(((XElement)row.Descendants().FirstOrDefault(p => p.Name.LocalName == "ColumnUid" && p.Value.Equals("U_OprSequence")).NextNode).Value, out sequence);
                        var lineNum = 0;
                        Int32.TryParse(((XElement)row.Descendants().FirstOrDefault(p => p.Name.LocalName == "ColumnUid" && p.Value.Equals("U_LineNum")).NextNode).Value, out lineNum);
                        var overlayLineNum = 0;
                        // A blank or non-numeric value leaves 0, and an overlay id of 0 means the
                        // operation overlays nothing.
                        Int32.TryParse(((XElement)row.Descendants().FirstOrDefault(p => p.Name.LocalName == "ColumnUid" && p.Value.Equals("U_OprOverlayId")).NextNode).Value, out overlayLineNum);

                        rowResults.Add(new Tuple<string, int, int, int, int, int>(opcode, sequence, lineNum, overlayLineNum, 0, i));
                        i++;
                    }
                }

                var setResult = new Dictionary<int, int>();

                var overlayRows = rowResults.Where(p => p.Item4 != 0);

                foreach (var item in overlayRows)
                {
                    // The target is the first collected row whose line number equals the overlay
                    // id. For example, a row with overlay id 3 takes sequence 20 from the row with
                    // line number 3 and sequence 20. If no row matches, nothing is recorded.
                    var row = rowResults.FirstOrDefault(p => p.Item3 == item.Item4);
                    if (row != null)
                    {
                        setResult.Add(item.Item6, row.Item2 );
                    }
                }


                // Every table row is written, so rows without a mapping have any earlier overlay
                // sequence cleared to empty.
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    if (setResult.ContainsKey(j))
                        dt.SetValue("OprOverlaySeq", j, setResult[j].ToString());
                    else
                        dt.SetValue("OprOverlaySeq", j, string.Empty);
                }


            }
            catch (Exception)
            {

                // Exceptions propagate to the caller unchanged.
                throw;
            }

        }

        /// <summary>
        /// When SaveDataToDbDataSource is true, each table is merged into its database source
        /// before the rows are cleared. Each key list names the columns that identify a row in that
        /// merge.
        /// </summary>
        public static void ClearSelectionOnRoutingsTab(Form frm, bool SaveDataToDbDataSource)
        {
            var dataSources = frm.DataSources;

            var routingsHeadDT = dataSources.DataTables.Item("RtgHeadDT");
            var operationsGridDT = dataSources.DataTables.Item("OprGrdDT");
            var resourcesGridDT = dataSources.DataTables.Item("OprRscGrdDT");

            if (SaveDataToDbDataSource)
            {
                var routingHeaderDBDS = dataSources.DBDataSources.Item("@DORBEFEN_BOM11");
                var priKeysT11 = new List<string>() { "U_RtgCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(routingsHeadDT, routingHeaderDBDS, priKeysT11, "");

                var operationRoutingDBDS = dataSources.DBDataSources.Item("@DORBEFEN_BOM12");
                var priKeysT12 = new List<string>()
                                     { "U_RtgCode", "U_OprCode", "U_RtgOprCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(operationsGridDT, operationRoutingDBDS, priKeysT12, "");

                var operationRoutingResourcesDBDS = dataSources.DBDataSources.Item("@DORBEFEN_BOM16");
                // Resource rows are identified by the operation keys plus the resource code and
                // the routing-operation-resource code.
                var priKeysT16 = new List<string>(){ "U_RtgCode","U_OprCode", "U_RscCode", "U_RtgOprCode", "U_RtgOprRscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(resourcesGridDT, operationRoutingResourcesDBDS, priKeysT16, "");
            }

            routingsHeadDT.Rows.Clear();
            operationsGridDT.Rows.Clear();
            resourcesGridDT.Rows.Clear();

            var routingsGrid = frm.Items.Item("Routings").Specific as Matrix;
            var routingsSRUDS = dataSources.UserDataSources.Item("RoutingsSR");
            routingsGrid.ClearSelections();
            // -1 records that no routing is selected, the value SaveCopyRoutingOperations treats
            // as none.
            routingsSRUDS.Value = "-1";

            var operationsGrid = (frm.Items.Item("OprGrd").Specific as Grid);
            var operationsSRUDS = dataSources.UserDataSources.Item("OprGrdSR");
            operationsGrid.Rows.SelectedRows.Clear();
            operationsSRUDS.Value = "-1";
        }
    }
}
