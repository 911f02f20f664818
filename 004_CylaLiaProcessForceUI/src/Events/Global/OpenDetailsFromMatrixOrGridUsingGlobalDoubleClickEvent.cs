/*
 * Handles after-action double-clicks on the add-on's forms and opens a "DORBEFEN_Details" form for
 * the clicked edit cell when that cell holds long text. HandleEvent filters the events, and
 * OnDoubleClickAfter leaves out the path and attachment columns. For a matrix, a cell qualifies
 * only when its bound field has TypeID "M" in CUFD. For a grid, it qualifies when its DataTable
 * column is ft_Text. When a cell qualifies, the source form, item, row and column are stored in
 * FormDataHolder under the new form's UniqueID, and the cell's value is copied into the new form's
 * "RemUDS" data source.
 */
using CylaLia.Core;
using CylaLia.Core.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [CylaLia.Core.UI.Attributes.EnableEvent]
    class OpenDetailsFromMatrixOrGridUsingGlobalDoubleClickEvent : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only the after-action of a double-click on the add-on's own forms ("DORBEFEN" prefix)
            // is handled, so the cell already holds its final value.
            return itemEvent.EventType == SAPbouiCOM.BoEventTypes.et_DOUBLE_CLICK && !itemEvent.BeforeAction && itemEvent.FormTypeEx.StartsWith("DORBEFEN");
        }

        /// <summary>
        /// Each unsuitable case ends in break or return, which leaves the method without opening
        /// anything.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ColUID)
            {
                // These path columns never open the details form, on any form.
                case "col_path": case "attFPtCol": case "pathCol": case "fpathCol": case "attPthCol":
                    break;
                default:
                    //Task.Task Document Attachment and Main Item Document Attachment tab - FullPath column; 
                    //MainOrder- Path, FileName, AttDate columns
                    //PMSchedule - Path, FileName, AttDate columns
                    if (itemEvent.FormTypeEx == "DORBEFEN_Task" || itemEvent.FormTypeEx == "DORBEFEN_MainItem" || itemEvent.FormTypeEx == "DORBEFEN_MainOrd" || itemEvent.FormTypeEx == "DORBEFEN_MainOrdTmp" || itemEvent.FormTypeEx == "DORBEFEN_PMSchedule")
                    {
                        // On those five form types, these columns are excluded as well.
                        switch (itemEvent.ColUID)
                        {
                            case "FullPath": case "Path": case "FileName": case "AttDate":
                                return;
                        }
                    }

                    // The clicked item is looked up on the source form by its UID, and its type
                    // selects how the cell value is reached.
                    var item = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID);
                    if (item != null)
                    {
                        if (item.Type == SAPbouiCOM.BoFormItemTypes.it_MATRIX)
                        {
                            SAPbouiCOM.Matrix matrix = item.Specific;
                            // Only edit-text matrix columns are handled, so other column types are
                            // left alone.
                            if (matrix.Columns.Item(itemEvent.ColUID).Type == SAPbouiCOM.BoFormItemTypes.it_EDIT)
                            {
                                SAPbouiCOM.EditText ova = matrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row);
                                var alias = "";
                                // Reading the binding alias can throw. A "Table not found" message
                                // ends the method here, and any other exception leaves alias
                                // empty.
                                try
                                {
                                    alias = ova.DataBind.Alias;
                                }
                                catch (Exception e)
                                {
                                    if (e.Message.Contains("Table not found"))
                                    {
                                        break;
                                    }
                                }
                                // The prefix is stripped before the CUFD lookup. For example,
                                // "U_Note" becomes "Note", while an alias without the prefix is
                                // kept as it is.
                                alias = alias.StartsWith("U_") ? alias.Substring(2) : alias;
                                var table = ova.DataBind.TableName;

                                // An unbound cell has no alias or table, so it cannot be looked up
                                // and is ignored.
                                if (string.IsNullOrEmpty(alias) || string.IsNullOrEmpty(table)) break;
                                // Reads TypeID from CUFD for the row whose TableID and AliasID
                                // match the cell's binding.
                                var value = QueryManager.ExecuteSimpleQuery<string>("", "CUFD", "TypeID", new[] { "TableID", "AliasID" }, new object[] { table, alias });
                                // Only a TypeID of exactly "M", compared case-sensitively, goes
                                // on. A missing value or any other type stops here.
                                if (string.IsNullOrEmpty(value) || !value.Equals("M", StringComparison.InvariantCulture)) break;
                                // The new form's UniqueID is the key for all the resources below,
                                // so the details form can find its source cell.
                                string UID = FormDispatcher.Dispatch("DORBEFEN_Details").LoadForm().UniqueID;
                                if (string.IsNullOrEmpty(UID)) break;
                                FormDataHolder.SetResource(UID, "parentForm", itemEvent.FormUID);
                                FormDataHolder.SetResource(UID, "itemUID", itemEvent.ItemUID);
                                FormDataHolder.SetResource(UID, "row", itemEvent.Row);
                                FormDataHolder.SetResource(UID, "columnUID", itemEvent.ColUID);
                                // The current cell text is copied into "RemUDS" so the details
                                // form opens with it.
                                ConnectionHolder.Application.Forms.Item(UID).DataSources.UserDataSources.Item("RemUDS").Value = matrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row).Value;
                            }

                        }
                        else if (item.Type == SAPbouiCOM.BoFormItemTypes.it_GRID)
                        {

                            SAPbouiCOM.Grid grid = item.Specific;

                            // Grids are checked by the grid column's display type first, then by
                            // the data type of the DataTable column.
                            if (grid.Columns.Item(itemEvent.ColUID).Type == SAPbouiCOM.BoGridColumnType.gct_EditText)
                            {

                                var table = grid.DataTable;
                                // "RowsHeader" is tested first, so no DataTable column lookup is
                                // made for it.
                                if (itemEvent.ColUID != "RowsHeader" && table.Columns.Item(itemEvent.ColUID).Type == SAPbouiCOM.BoFieldsType.ft_Text)
                                {
                                    string UID = FormDispatcher.Dispatch("DORBEFEN_Details").LoadForm().UniqueID;
                                    FormDataHolder.SetResource(UID, "parentForm", itemEvent.FormUID);
                                    FormDataHolder.SetResource(UID, "itemUID", itemEvent.ItemUID);
                                    // The grid row index is mapped to the DataTable row index, so
                                    // sorting or grouping the grid still reads and writes the right row.
                                    int dataRow = grid.GetDataTableRowIndex(itemEvent.Row);
                                    FormDataHolder.SetResource(UID, "row", dataRow);
                                    FormDataHolder.SetResource(UID, "columnUID", itemEvent.ColUID);
                                    // The value is read through the mapped data row, not the
                                    // visible row.
                                    ConnectionHolder.Application.Forms.Item(UID).DataSources.UserDataSources.Item("RemUDS").Value = table.GetValue(itemEvent.ColUID, dataRow);
                                }
                            }
                        }
                    }
                    // Ends every path that got past the column exclusions, whether or not a form
                    // was opened.
                    break;
            }
        }
    }
}
