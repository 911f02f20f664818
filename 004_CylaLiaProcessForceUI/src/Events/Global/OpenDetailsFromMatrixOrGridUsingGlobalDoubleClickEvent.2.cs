/*
 * Opens a details form when a user double-clicks a text cell in a matrix or grid on this add-on's
 * forms, and passes along where the cell came from and its current value. HandleEvent limits the
 * handler to double-clicks after they are processed. OnDoubleClickAfter then drops path and
 * attachment columns. For a matrix it opens the form only if the user-field metadata gives the
 * bound field type "M"; for a grid, any text-typed data table column is enough. The new form
 * receives the source location through FormDataHolder and the cell value through its "RemUDS" data
 * source.
 */
using System;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    class OpenDetailsFromMatrixOrGridUsingGlobalDoubleClickEvent : ApplicationItemEvent
    {

        /// <summary>
        /// Runs only after the double-click has been processed and only on this add-on's forms,
        /// whose form types all start with "DORBEFEN".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.EventType == BoEventTypes.et_DOUBLE_CLICK && !itemEvent.BeforeAction && itemEvent.FormTypeEx.StartsWith("DORBEFEN");
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Path and attachment columns are skipped on every form, so a double-click there never
            // opens the details form.
            if (itemEvent.ColUID == "col_path" || itemEvent.ColUID == "attFPtCol" || itemEvent.ColUID == "pathCol" || itemEvent.ColUID == "fpathCol" || itemEvent.ColUID == "attPthCol")
            {
                return;
            }
            // On these five form types the columns Path, FileName and AttDate are also excluded;
            // on other forms, columns with those names can still open details.
            if (itemEvent.FormTypeEx == "DORBEFEN_Task" || itemEvent.FormTypeEx == "DORBEFEN_MainItem" || itemEvent.FormTypeEx == "DORBEFEN_MainOrd" || itemEvent.FormTypeEx == "DORBEFEN_MainOrdTmp" || itemEvent.FormTypeEx == "DORBEFEN_PMSchedule")
            {
                if (itemEvent.ColUID == "Path" || itemEvent.ColUID == "FileName" || itemEvent.ColUID == "AttDate")
                {
                    return;
                }
            }
            var item = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID);
            if (item != null && item.Type == BoFormItemTypes.it_MATRIX)
            {
                Matrix MatrixItem = item.Specific;
                // Only edit-text columns qualify; checkboxes, combo boxes and other column types
                // fall through with no action.
                if (MatrixItem.Columns.Item(itemEvent.ColUID).Type == BoFormItemTypes.it_EDIT)
                {
                    EditText editText = MatrixItem.GetCellSpecific(itemEvent.ColUID, itemEvent.Row);
                    string Alias = "";
                    // Reading DataBind.Alias can throw; when the message contains "Table not
                    // found" the handler stops, and any other error is swallowed, leaving Alias
                    // empty.
                    try
                    {
                        Alias = editText.DataBind.Alias;
                    }
                    catch (Exception Message)
                    {
                        if (Message.Message.Contains("Table not found"))
                        {
                            return;
                        }
                    }
                    // The metadata lookup matches the alias without its "U_" prefix, so for
                    // example "U_Remarks" becomes "Remarks" while a system alias stays unchanged.
                    Alias = Alias.StartsWith("U_") ? Alias.Substring(2) : Alias;
                    string Table = editText.DataBind.TableName;

                    if (!String.IsNullOrEmpty(Alias) && !String.IsNullOrEmpty(Table))
                    {
                        // Reads TypeID from CUFD for the row matching both the bound table and the
                        // alias; only a value exactly equal to "M" opens the details form.
                        string Type = QueryManager.ExecuteSimpleQuery<string>("", "CUFD", "TypeID", new string[2] { "TableID", "AliasID" }, new object[2] { Table, Alias });
                        if (!String.IsNullOrEmpty(Type) && Type.Equals("M", StringComparison.InvariantCulture))
                        {

                            string GeneratedFormUID = FormDispatcher.Dispatch("DORBEFEN_Details").LoadForm().UniqueID;
                            if (!String.IsNullOrEmpty(GeneratedFormUID))
                            {
                                // The cell's origin is stored under the new form's UID, so the
                                // form has to be loaded before these calls.
                                FormDataHolder.SetResource(GeneratedFormUID, "parentForm", itemEvent.FormUID);
                                FormDataHolder.SetResource(GeneratedFormUID, "itemUID", itemEvent.ItemUID);
                                FormDataHolder.SetResource(GeneratedFormUID, "row", itemEvent.Row);
                                FormDataHolder.SetResource(GeneratedFormUID, "columnUID", itemEvent.ColUID);
                                // The clicked cell's current value is copied into the new form's
                                // "RemUDS" user data source.
                                UserDataSource RemUDS = ConnectionHolder.Application.Forms.Item(GeneratedFormUID).DataSources.UserDataSources.Item("RemUDS");
                                RemUDS.Value = MatrixItem.GetCellSpecific(itemEvent.ColUID, itemEvent.Row).Value;
                                return;
                            }
                        }
                    }
                }
            }
            else if (item != null && item.Type == BoFormItemTypes.it_GRID)
            {
                Grid GridItem = item.Specific;
                // Grids skip the metadata lookup. Any edit-text grid column whose data table
                // column has type ft_Text qualifies, and "RowsHeader" is tested first so it is
                // never looked up among the data table columns.
                if (GridItem.Columns.Item(itemEvent.ColUID).Type == BoGridColumnType.gct_EditText)
                {
                    DataTable DataTable = GridItem.DataTable;
                    if (itemEvent.ColUID != "RowsHeader" && DataTable.Columns.Item(itemEvent.ColUID).Type == BoFieldsType.ft_Text)
                    {
                        string GeneratedFormUID = FormDispatcher.Dispatch("DORBEFEN_Details").LoadForm().UniqueID;

                        FormDataHolder.SetResource(GeneratedFormUID, "parentForm", itemEvent.FormUID);
                        FormDataHolder.SetResource(GeneratedFormUID, "itemUID", itemEvent.ItemUID);
                        FormDataHolder.SetResource(GeneratedFormUID, "row", itemEvent.Row);
                        FormDataHolder.SetResource(GeneratedFormUID, "columnUID", itemEvent.ColUID);
                        UserDataSource RemUDS = ConnectionHolder.Application.Forms.Item(GeneratedFormUID).DataSources.UserDataSources.Item("RemUDS");
                        // Copies the data table value at the clicked column and row into RemUDS,
                        // as the matrix branch does with the cell value.
                        RemUDS.Value = DataTable.GetValue(itemEvent.ColUID, itemEvent.Row);


                    }
                }
            }
        }
    }
}
