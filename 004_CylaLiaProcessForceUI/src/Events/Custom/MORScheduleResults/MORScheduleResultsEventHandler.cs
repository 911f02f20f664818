/*
 * Opens the record behind a link arrow pressed in this form's grids. For each link press, the code
 * checks which column (and, for resources, which grid) was clicked, then reads that row from the
 * grid's data table. It passes the row's keys to FormOpener to open a manufacturing order, bill of
 * materials, item detail, routing, resource or resource group form. Resource links first go
 * through GetCodeFor, which queries a user table for the record's Code. Every press ends with
 * bubbling turned off, so the platform's own link handling never runs.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Scheduling;
using ItemUtils = CylaLia.ProcessForce.API.Tools.ItemUtils;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    [EnableEvent("DORBEFEN_MORSEMRESH")]

    [ExtremeLogging()]
    internal partial class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the platform handles a link press. More than one branch can match one event,
        /// because the checks are separate ifs rather than else-ifs.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                if (itemEvent.ColUID == "DocNum")
                {
                    DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    // GetDataTableRowIndex turns the clicked grid row into its data table row,
                    // which can differ once the grid is sorted or collapsed. Reading with
                    // itemEvent.Row directly could open another row's record.
                    var iRow = (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                    // DocEntry, not the DocNum shown in the clicked column, is the key passed to
                    // open the manufacturing order.
                    var DocEntry = dataTable.GetValue("DocEntry", iRow).ToString();
                    FormOpener.OpenDocumentForm("DORBEFEN_6", DocEntry, ObjectTypes.ManufacturingOrder);
                }
                if (itemEvent.ColUID == "ItemCode")
                {
                    DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    var iRow = (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);

                    var ItemCode = dataTable.GetValue("ItemCode", iRow);
                    var Revision = dataTable.GetValue("Revision", iRow);
                    // Item code and revision are passed together, so the bill of materials for
                    // that row's revision is opened.
                    FormOpener.OpenBillOfMaterials(ItemCode, Revision);
                }
                if (itemEvent.ColUID == "Revision")
                {
                    DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    var iRow = (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);

                    var ItemCode = dataTable.GetValue("ItemCode", iRow);
                    // The item detail code is found from the item code alone; the row's revision
                    // is not read here.
                    FormOpener.OpenMasterDataForm("DORBEFEN_1", ItemUtils.ItemDetails.GetItemDetailCode(string.Empty, ItemCode), ObjectTypes.ItemDetail);
                }
                if (itemEvent.ColUID == "Routing")
                {
                    DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    var iRow = (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                    var ItemCode = dataTable.GetValue("ItemCode", iRow);
                    var Revision = dataTable.GetValue("Revision", iRow);
                    FormOpener.OpenBillOfMaterialsTechnology(ItemCode, Revision);
                }
                if (itemEvent.ItemUID == "loadGrid")
                {
                    // Either resource column opens the same resource record.
                    if (itemEvent.ColUID == "RscCode" || itemEvent.ColUID == "RscName")
                    {
                        DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("RscLoad");
                        var iRow = (itemEvent.CurrentForm.Items.Item("loadGrid").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);

                        string RscCode = dataTable.GetValue("RscCode", iRow);
                        // The resource form is opened by the record's Code, so the resource code
                        // shown in the grid is first looked up in @DORBEFEN_ORSC.
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", GetCodeFor("@DORBEFEN_ORSC", "U_RscCode", RscCode), ObjectTypes.ResourceMasterData);
                    }

                }
                if (itemEvent.ItemUID == "loadGrid" && itemEvent.ColUID == "RscGrp")
                {
                    DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("RscLoad");
                    var iRow = (itemEvent.CurrentForm.Items.Item("loadGrid").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                    string RscGrp = dataTable.GetValue("RscGrp", iRow);
                    FormOpener.OpenMasterDataForm("DORBEFEN_11", RscGrp, ObjectTypes.ResourceGroup);


                }
            }
            finally
            {
                // Being in finally, bubbling is turned off for every link press, even when a
                // branch throws or no branch matches.
                SetBubbleEvent(false);
            }
        }
        private string GetCodeFor(string tableName, string Field, string Value)
        {
            var Manager = new QueryManager();
            Manager.SimpleTableName = tableName;
            Manager.SetSimpleResultFields(new string[] { "Code" });
            Manager.SetSimpleWhereFields(new string[] { Field });
            // The using block disposes the recordset after its value is read.
            using (var rs = Manager.ExecuteSimpleParameters("", Value))
            {
                // An empty string, not null, is returned when no record matches.
                if (rs.RecordCount == 0) return "";
                return rs.Fields.Item("Code").Value;
            }
        }
    }
}
