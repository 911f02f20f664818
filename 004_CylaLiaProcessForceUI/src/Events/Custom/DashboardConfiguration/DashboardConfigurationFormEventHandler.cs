/*
 * Handles item events for forms of type "DashConf", where a matrix bound to the data table
 * dtConfig edits dashboard configuration rows. When item "1" is pressed in update mode, the matrix
 * is copied into dtConfig, each row is checked, and the rows are saved through
 * DashboardConfigLoader; one incomplete row blocks the save. Two choose-from-list triggers open
 * the custom data selector instead of the standard list. One fills dtLnkField with fields of the
 * row's SAP form, and the other fills dtPfProp with properties reflected from a ProcessForce
 * document interface. Each records the matrix row and which selector is open; OnDataSelectionAfter
 * then writes the picked value into that row and resets this state.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Base;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.Tools.Dashboards;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CylaLia.ProcessForce.UI.Events.Custom.DashboardConfiguration
{
    [EnableEvent("DashConf")]
    partial class DashboardConfigurationFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Set to true only while an update-mode press of item "1" is handled; it is reset to false
        /// at the start of every item press.
        /// </summary>
        bool _saveData;

        public DashboardConfigurationFormEventHandler()
        {
            // -1 means no matrix row is waiting for a value from the data selector.
            // OnDataSelectionAfter sets it back to -1 after each selection.
            rowId = -1;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to forms of type "DashConf"; events from other forms are not
            // handled here.
            return itemEvent.FormTypeEx == "DashConf";
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;

                _saveData = false;

                // Item "1" is the form's standard OK/Update button. A press in any other mode, or
                // on any other item, passes through untouched.
                if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    _saveData = true;

                    var items = form.Items;
                    var item = items.Item("mtxConfig");
                    Matrix matrix = (Matrix)item.Specific;
                    // Copies what the user typed in the matrix into dtConfig, so the loop below
                    // reads current values and not stale ones.
                    matrix.FlushToDataSource();
                    // The COM wrappers are released in reverse order of acquisition, so the UI API
                    // objects are not held until garbage collection.
                    Marshal.ReleaseComObject(matrix);
                    Marshal.ReleaseComObject(item);
                    Marshal.ReleaseComObject(items);


                    var dataTable = form.DataSources.DataTables.Item("dtConfig");
                    var rows = dataTable.Rows;
                    var config = new List<DashboardConfig>();
                    // Builds one DashboardConfig per data table row, in row order. An empty table
                    // gives an empty list, which is still saved.
                    for(int i =0; i< rows.Count; i++)
                    {
                        var cItem = new DashboardConfig();
                        // ID and Name are copied but not checked, so either may be empty.
                        cItem.ID = (dataTable.GetValue("colID", i)).ToString();
                        cItem.Name = (dataTable.GetValue("colName", i)).ToString();
                        cItem.PFObject = (dataTable.GetValue("colPFObj", i)).ToString();
                        cItem.PFObjectProperty = (dataTable.GetValue("colPFObjPr", i)).ToString();
                        cItem.SapForm = (dataTable.GetValue("colSapForm", i)).ToString();
                        cItem.SapLinkField = (dataTable.GetValue("colLnkFld", i)).ToString();

                        // The four link columns are required. For example, if the second row has
                        // no SAP form, i is 1 and the message reads "Incomplete configuration at
                        // row: 2".
                        if (String.IsNullOrEmpty(cItem.PFObject)
                            || String.IsNullOrEmpty(cItem.PFObjectProperty)
                            || String.IsNullOrEmpty(cItem.SapForm)
                            || String.IsNullOrEmpty(cItem.SapLinkField))
                        {
                            ConnectionHolder.Application.StatusBar.SetText($"Incomplete configuration at row: {i + 1}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            // Cancelling the bubble stops the standard update, so nothing is
                            // saved, not even rows that already passed the check.
                            SetBubbleEvent(false);
                            return;
                        }

                        config.Add(cItem);
                    }

                    // Reached only when every row passed the check; the whole list is saved in one
                    // call.
                    DashboardConfigLoader.SaveConfiguration(config);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Intercepts choose-from-list events on the matrix and shows the custom data selector
        /// filled for the clicked row.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // CFL_Event may be null. In that case no selector opens, but the bubble is still
                // cancelled below.
                var cfl = itemEvent.CFL_Event;
                if (cfl != null)
                {
                    if (cfl.ChooseFromListUID == "LinkFields")
                    {
                        var items = form.Items;
                        var item = items.Item("mtxConfig");
                        Matrix matrix = (Matrix)item.Specific;
                        // Flushed first so that a SAP form just chosen in this row, and not yet
                        // saved, is seen when reading dtConfig.
                        matrix.FlushToDataSource();
                        Marshal.ReleaseComObject(matrix);
                        Marshal.ReleaseComObject(item);
                        Marshal.ReleaseComObject(items);

                        var dataSources = form.DataSources.DataTables;
                        DataTable configRow = dataSources.Item("dtConfig");
                        DataTable sapfields = dataSources.Item("dtLnkField");
                        // itemEvent.Row is the 1-based matrix row, while data table indexes start
                        // at 0. For example, clicking matrix row 3 reads index 2.
                        string sapFormName = (configRow.GetValue("colSapForm", itemEvent.Row - 1)).ToString();

                        if (String.IsNullOrEmpty(sapFormName))
                        {
                            ConnectionHolder.Application.StatusBar.SetText($"Please select SAP Form first", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        else
                        {
                            // Each entry's key becomes the field ID and its value the description
                            // shown in the selector grid.
                            var fields = B1PanaConfigReader.GetFormFields(sapFormName);
                            // Cleared so that fields from a previously chosen SAP form do not
                            // remain in the list.
                            sapfields.Rows.Clear();
                            foreach (var field in fields)
                            {
                                // One row is added per field and then filled at the last index,
                                // Rows.Count - 1.
                                sapfields.Rows.Add(1);
                                sapfields.SetValue("colID", sapfields.Rows.Count - 1, field.Key);
                                sapfields.SetValue("colName", sapfields.Rows.Count - 1, field.Value);
                            }

                            // These fields tell OnDataSelectionAfter which row to update and which
                            // column to write.
                            rowId = itemEvent.Row;
                            showLinkFields = true;
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.DataTable = sapfields;
                            DataSelectorForm.Title = "SAP link fields";
                            DataSelectorForm.GridCaptions = new string[] { "Id", "Description" };

                            FormDispatcher.Dispatch("DataSelector")
                                .LoadForm();
                        }
                    }

                    if(cfl.ChooseFromListUID == "PFProperties")
                    {
                        var items = form.Items;
                        var item = items.Item("mtxConfig");
                        Matrix matrix = (Matrix)item.Specific;
                        matrix.FlushToDataSource();
                        Marshal.ReleaseComObject(matrix);
                        Marshal.ReleaseComObject(item);
                        Marshal.ReleaseComObject(items);

                        var dataSources = form.DataSources.DataTables;
                        DataTable configRow = dataSources.Item("dtConfig");
                        DataTable pfProperties = dataSources.Item("dtPfProp");
                        // The same 1-based to 0-based row conversion as for link fields.
                        string pfObjectType = (configRow.GetValue("colPFObj", itemEvent.Row - 1)).ToString();

                        if (String.IsNullOrEmpty(pfObjectType))
                        {
                            ConnectionHolder.Application.StatusBar.SetText($"Please select PF object first", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        else
                        {
                            pfProperties.Rows.Clear();
                            string title = "";
                            System.Reflection.PropertyInfo[] props = null;
                            // Each known object type code selects the matching ProcessForce
                            // document interface. An unrecognised code leaves props null, so the
                            // selector opens with an empty list and an empty title.
                            if (pfObjectType == "DORBEFEN_OBOMCode") { 
                                // GetProperties on an interface type lists only the properties
                                // that interface declares itself, not those of interfaces it
                                // extends.
                                props = typeof(IBillOfMaterial).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                                title = "BOM properties";
                            }
                            if (pfObjectType == "DORBEFEN_ManufacOrd") { 
                                props = typeof(IManufacturingOrder).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                                title = "MOR properties";
                            }
                            if (pfObjectType == "DORBEFEN_Resource") { 
                                props = typeof(IResource).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                                title = "Resource properties";
                            }
                            if (pfObjectType == "DORBEFEN_Complaint") { 
                                props = typeof(IComplaint).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                                title = "Complaint properties";

                            }

                            if(props != null)
                            {
                                foreach(var property in props)
                                {
                                    // Keeps user-defined fields, whose names start with "U_", and
                                    // five standard identity properties. All other properties are
                                    // not offered.
                                    if (property.Name.StartsWith("U_") || property.Name.Equals("Code")
                                        || property.Name.Equals("Name") || property.Name.Equals("DocEntry") 
                                        || property.Name.Equals("DocNum") || property.Name.Equals("CreatedBy"))
                                    {
                                        pfProperties.Rows.Add(1);
                                        pfProperties.SetValue("colPropId", pfProperties.Rows.Count - 1, property.Name);
                                    }
                                }
                            }

                            rowId = itemEvent.Row;
                            showPfProperties = true;
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.DataTable = pfProperties;
                            DataSelectorForm.Title = title;
                            DataSelectorForm.GridCaptions = new string[] { "Property Name" };

                            FormDispatcher.Dispatch("DataSelector")
                                .LoadForm();
                        }
                    }
                    
                }

                // Runs for every choose-from-list event reaching this handler, so the standard SAP
                // list never opens on this form.
                SetBubbleEvent(false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Called when the user confirms a choice in the data selector. The first selected entry is
        /// written back into the matrix row recorded earlier.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, System.Collections.Generic.Dictionary<String, Object>> data)
        {
            try
            {
                if (string.IsNullOrEmpty(DataSelectorHolder.FormUid) == false)
                {
                    // data is keyed by selected row, and only the first entry, data.Keys[0], is
                    // used; any further selections are ignored.
                    if (data.Count > 0)
                    {
                        var form = ConnectionHolder.Application.Forms.Item(FormUid);
                        if (form.TypeEx == "DashConf")
                        {
                            try
                            {
                                // Freezing suspends redraw while the table and matrix are updated.
                                // The finally block unfreezes the form even after an error.
                                form.Freeze(true);
                                var dataSources = form.DataSources.DataTables;
                                DataTable configRow = dataSources.Item("dtConfig");
                                DataTable sapfields = dataSources.Item("dtLnkField");
                                DataTable pFProperties = dataSources.Item("dtLnkField");

                                // dtLnkField is cleared here whichever selector was shown.
                                sapfields.Rows.Clear();

                                // rowId - 1 turns the stored 1-based matrix row into the data
                                // table index. For example, rowId 4 writes index 3.
                                if (showLinkFields)
                                    configRow.SetValue("colLnkFld", rowId - 1, ((string)data[data.Keys[0]]["colID"]));
                                if(showPfProperties)
                                    configRow.SetValue("colPFObjPr", rowId - 1, ((string)data[data.Keys[0]]["colPropId"]));

                                var items = form.Items;
                                var item = items.Item("mtxConfig");
                                Matrix matrix = (Matrix)item.Specific;
                                // Reloads the matrix from dtConfig so the written value becomes
                                // visible.
                                matrix.LoadFromDataSourceEx();
                                Marshal.ReleaseComObject(matrix);
                                Marshal.ReleaseComObject(item);
                                Marshal.ReleaseComObject(items);
                                // Update mode marks the form as edited, so pressing item "1"
                                // afterwards runs the save path in OnItemPressedBefore.
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            catch (Exception ex)
                            {
                                // Errors are shown to the user here instead of being passed on,
                                // and the finally block still frees the selector.
                                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                            }
                            finally
                            {
                                form.Freeze(false);
                                // Both selector holders are disposed after each handled selection,
                                // so the next choose-from-list starts with fresh settings.
                                DataSelectorForm.Dispose();
                                DataSelectorHolder.Dispose();
                            }
                        }
                    }
                }

                // Reset after every selection event, including when nothing was picked, so a later
                // event cannot write into an old row.
                rowId = -1;
                showLinkFields = false;
                showPfProperties = false;

            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
