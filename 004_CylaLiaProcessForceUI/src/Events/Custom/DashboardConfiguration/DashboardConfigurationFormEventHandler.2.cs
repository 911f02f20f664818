/*
 * Handles item events for forms of type "DashConf", whose matrix "mtxConfig" is bound to the data
 * table "dtConfig" of dashboard configuration rows. Pressing item "1" in Update mode checks every
 * row and saves the list through DashboardConfigLoader. A choose-from-list on a row fills a helper
 * table and opens the shared DataSelector form instead of the standard list. When the user picks
 * an entry, OnDataSelectionAfter writes it back into that row. The handler keeps rowId,
 * showLinkFields and showPfProperties between these two calls: the choose-from-list handler sets
 * them and OnDataSelectionAfter reads and then resets them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.Dashboards;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.DashboardConfiguration
{
    [EnableEvent("DashConf")]
    internal partial class DashboardConfigurationFormEventHandler: ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Handles events only from forms of this type; events from other forms are not
            // processed here.
            return itemEvent.FormTypeEx == "DashConf";
        }

        public DashboardConfigurationFormEventHandler()
        {
            // -1 means no row is waiting for a value from the data selector.
            rowId = -1;
        }

     
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Cleared on every press, so _saveData is true only for a press of item "1" in Update
            // mode.
            _saveData = false;
            if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                _saveData = true;
                var items = form.Items;
                var item1 = items.Item("mtxConfig");
                var matrix = item1.Specific as Matrix;
                // Copies the user's unsaved cell edits into dtConfig; without this, the loop below
                // would read stale values.
                matrix.FlushToDataSource();
                // Releases the COM wrappers in reverse order of how they were obtained, so no
                // reference to the matrix is held after the event.
                Marshal.ReleaseComObject(matrix);
                Marshal.ReleaseComObject(item1);
                Marshal.ReleaseComObject(items);

                DataTable dtData = form.DataSources.DataTables.Item("dtConfig");
                var rows = dtData.Rows;
                List<DashboardConfig> configList = new List<DashboardConfig>();
                for (int i = 0; i < rows.Count; i++)
                {
                    var config = new DashboardConfig()
                    {
                        ID = dtData.GetValue("colID", i).ToString(),
                        Name = dtData.GetValue("colName", i).ToString(),
                        PFObject = dtData.GetValue("colPFObj", i).ToString(),
                        PFObjectProperty = dtData.GetValue("colPFObjPr", i).ToString(),
                        SapForm = dtData.GetValue("colSapForm", i).ToString(),
                        SapLinkField= dtData.GetValue("colLnkFld", i).ToString()
                    };

                    // ID and Name may be blank, but the four fields that link the object to a form
                    // are required. At the first incomplete row, for example row ID "3" with no
                    // SAP form, the event is cancelled and SaveConfiguration is never reached, so
                    // nothing is saved.
                    if (string.IsNullOrEmpty(config.PFObject)||string.IsNullOrEmpty(config.PFObjectProperty)|| string.IsNullOrEmpty(config.SapForm) || string.IsNullOrEmpty(config.SapLinkField))
                    {
                        ConnectionHolder.Application.StatusBar.SetText($"Incomplete configuration at row: {config.ID}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                        return;
                    }
                    configList.Add(config);
                }
                // Reached only when every row passed the check; the whole list is saved at once.
                DashboardConfigLoader.SaveConfiguration(configList);
            }

         
        }
/// <summary>
/// Replaces the standard choose-from-list for the "LinkFields" and "PFProperties" lists. It
/// collects the valid options for the clicked row into a helper table, records the row, and opens
/// the DataSelector form.
/// </summary>
public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent oCFLEvent;
            oCFLEvent = ((ChooseFromListEvent)(itemEvent.CFL_Event));
            if (null != oCFLEvent)
            {
                if (oCFLEvent.ChooseFromListUID == "LinkFields")
                {
                    // The flush is needed here too, because the row's SAP form may have been
                    // chosen but not yet saved.
                    var items = form.Items;
                    var item = items.Item("mtxConfig");
                    var matrix = item.Specific as Matrix;
                    matrix.FlushToDataSource();
                    Marshal.ReleaseComObject(matrix);
                    Marshal.ReleaseComObject(item);
                    Marshal.ReleaseComObject(items);

                    var dataTables = form.DataSources.DataTables;
                    DataTable dtData = dataTables.Item("dtConfig");
                    DataTable dtLnkField = dataTables.Item("dtLnkField");
                    
                    // itemEvent.Row is 1-based while data table indexes are 0-based, so matrix row
                    // 1 reads index 0.
                    string sapForm = dtData.GetValue("colSapForm", itemEvent.Row - 1).ToString();
                    if (string.IsNullOrEmpty(sapForm))
                    {
                        ConnectionHolder.Application.StatusBar.SetText($"Please select SAP Form first", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    else
                    {
                        // Clearing the table first stops options from an earlier SAP form piling
                        // up with the new ones.
                        var linkFields = B1PanaConfigReader.GetFormFields(sapForm);
                        dtLnkField.Rows.Clear();
                        foreach (var linkField in linkFields)
                        {
                            dtLnkField.Rows.Add();
                            // Rows.Count - 1 is the index of the row just added, so each key and
                            // description goes into its own new row.
                            dtLnkField.SetValue("colID", dtLnkField.Rows.Count - 1, linkField.Key);
                            dtLnkField.SetValue("colName", dtLnkField.Rows.Count - 1, linkField.Value);
                        }
                        // Stored for OnDataSelectionAfter, which writes the chosen field into this
                        // row; the flag tells it which column to fill.
                        rowId = itemEvent.Row;
                        showLinkFields=true;
                        // The selector's form, table, title and captions are set before LoadForm,
                        // which opens the form with them.
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.DataTable = dtLnkField;
                        DataSelectorForm.Title = $"SAP link fields";
                        DataSelectorForm.GridCaptions = new string[] {  "Id", "Description" };
                        FormDispatcher.Dispatch("DataSelector").LoadForm();
                    }

                }

                if (oCFLEvent.ChooseFromListUID == "PFProperties")
                {
                    var items = form.Items;
                    var item = items.Item("mtxConfig");
                    var matrix = item.Specific as Matrix;
                    matrix.FlushToDataSource();
                    Marshal.ReleaseComObject(matrix);
                    Marshal.ReleaseComObject(item);
                    Marshal.ReleaseComObject(items);

                    var dataTables = form.DataSources.DataTables;
                    DataTable dtData = dataTables.Item("dtConfig");
                    DataTable dtPfProperty = dataTables.Item("dtPfProp");

                    string pfObject = dtData.GetValue("colPFObj", itemEvent.Row - 1).ToString();

                    if (string.IsNullOrEmpty(pfObject))
                    {
                        ConnectionHolder.Application.StatusBar.SetText($"Please select PF object first", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    else
                    {


                        // The property list is rebuilt on each open, so properties from the object
                        // chosen last time do not remain.
                        dtPfProperty.Rows.Clear();
                        var title="";
                        PropertyInfo[] propertyInfos=null;
                        // Each PF object code maps to one API interface. An unknown code leaves
                        // propertyInfos null and the title empty, so the selector opens with an
                        // empty list.
                        if (pfObject == "DORBEFEN_OBOMCode")
                        {
                            propertyInfos=typeof(API.Documents.BillOfMaterials.IBillOfMaterial).GetProperties(BindingFlags.Instance | BindingFlags.Public);
                            title = "BOM properties";
                        }
                        if (pfObject == "DORBEFEN_ManufacOrd")
                        {
                            propertyInfos = typeof(API.Documents.ManufacturingOrder.IManufacturingOrder).GetProperties(BindingFlags.Instance | BindingFlags.Public);
                            title = "MOR properties";
                        }
                        if (pfObject == "DORBEFEN_Resource")
                        {
                            propertyInfos = typeof(API.Documents.Resource.IResource).GetProperties(BindingFlags.Instance | BindingFlags.Public);
                            title = "Resource properties";
                        }
                        if (pfObject == "DORBEFEN_Complaint")
                        {
                            propertyInfos = typeof(API.Documents.QualityControl.Complaint.IComplaint).GetProperties(BindingFlags.Instance | BindingFlags.Public);
                            title = "Complaint properties";
                        }

                        if (propertyInfos != null)
                        {
                            foreach (var info in propertyInfos)
                            {
                                // Only user-defined fields, which start with "U_", and five
                                // standard fields are offered for selection.
                                if (info.Name.StartsWith("U_") || info.Name.Equals("Code") || info.Name.Equals("Name") || info.Name.Equals("DocEntry") || info.Name.Equals("DocNum") || info.Name.Equals("CreatedBy"))
                                {
                                    dtPfProperty.Rows.Add();
                                    dtPfProperty.SetValue("colPropId", dtPfProperty.Rows.Count - 1, info.Name);
                                }
                            }
                        }
                        // Same pending state as in the link-field branch, with the flag for the
                        // property column.
                        rowId = itemEvent.Row;
                        showPfProperties = true;
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.DataTable = dtPfProperty;
                        DataSelectorForm.Title = title;
                        DataSelectorForm.GridCaptions = new string[] { "Property Name" };
                        FormDispatcher.Dispatch("DataSelector").LoadForm();
                    }

                }
            }

            // Cancels every choose-from-list event on this form, so the standard list never opens;
            // selection happens only through the DataSelector.
            SetBubbleEvent(false);
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Acts only when a selector session is open and at least one entry was chosen; an
            // empty selection writes nothing.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && data.Count > 0)
            {
                var form = ConnectionHolder.Application.Forms.Item(FormUid);

                if (form.TypeEx == "DashConf")
                {
                    try
                    {
                        form.Freeze(true);
                        var dataTables = form.DataSources.DataTables;
                        DataTable dtData = dataTables.Item("dtConfig");
                        DataTable dtLnkField = dataTables.Item("dtLnkField");
                        // Empties the link-field table on either kind of selection, so its options
                        // are not left over.
                        dtLnkField.Rows.Clear();
                        if (showLinkFields)
                        {
                            // Takes the first selected entry, the lowest key in the sorted list.
                            // With rowId 3 it writes to dtConfig index 2.
                            dtData.SetValue("colLnkFld", rowId - 1, (string)data[data.Keys[0]]["colID"]);
                        }

                        if (showPfProperties)
                        {
                            // The property selector's table has only the "colPropId" column, so
                            // that key is read here.
                            dtData.SetValue("colPFObjPr", rowId - 1, (string)data[data.Keys[0]]["colPropId"]);
                        }
                   
                        var items = form.Items;
                        var item = items.Item("mtxConfig");
                        var matrix = item.Specific as Matrix;
                        // Pushes the changed dtConfig back into the matrix so the chosen value
                        // appears on screen.
                        matrix.LoadFromDataSourceEx(false);
                        Marshal.ReleaseComObject(matrix);
                        Marshal.ReleaseComObject(item);
                        Marshal.ReleaseComObject(items);
                        // Switching to Update mode lets a later press of item "1" go through the
                        // save path in OnItemPressedBefore.
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    catch (Exception e)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    }
                    finally
                    {
                        // Runs even after an error, so the form is never left frozen and the
                        // selector's static state is released.
                        form.Freeze(false);
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
            // Pending state is reset on every call, even when the form type did not match or
            // nothing was selected.
            rowId = -1;
            showLinkFields = false;
            showPfProperties = false;
        }


    }
}
