/*
 * Handles item events for forms of type DORBEFEN_MatList, which hold a header class and a matrix
 * DORBEFEN_MLT1 of item lines. Most handlers read the whole form into a fresh IMaterialList via
 * LoadFromForm, change a header field or the current matrix line, write it back with LoadToForm
 * and switch the form from OK to update mode. Choosing a revision goes through the shared
 * DataSelector form: OnChooseFromListBefore fills and opens it and stores the target line in
 * DataSelectorRowNo, and OnDataSelectionAfter later writes the chosen code into that line and
 * resets the row to -1. COM objects taken from events and forms are released in finally blocks.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Dictionary;
using CylaLia.Core.DI.Form;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UDO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Convert = System.Convert;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    /// <summary>
    /// The attribute and HandleEvent both key on the same form type string, so renaming the form
    /// type means changing both.
    /// </summary>
    [EnableEvent("DORBEFEN_MatList")]
    internal class MaterialListFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// DataSelectorRowNo is -1 while no revision selection is pending. ItemsToValidate holds
        /// the item UIDs whose changes make OnValidateAfter rewrite the form.
        /// </summary>
        public MaterialListFormEventHandler()
        {
            DataSelectorRowNo = -1;
            ItemsToValidate = new List<string>(1);
            ItemsToValidate.Add("ClsCodeTbx");
            ItemsToValidate.Add("ClsCodeTbx");
            // The matrix UID is listed so that edits inside the line matrix also trigger the
            // refresh.
            ItemsToValidate.Add("DORBEFEN_MLT1");
        }

        /// <summary>
        /// The "Load" user data source works as a count of matrix loads to cancel. Each call with a
        /// positive count cancels the load and stores one less, so a stored 2 cancels this load and
        /// leaves 1, the next call cancels again and leaves 0, and after that loads go ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var loadDs = userDataSources.Item("Load");
            try
            {
                // Text that is not an integer throws here, and the catch then lets the load go
                // ahead with the counter unchanged.
                var times = System.Convert.ToInt32(loadDs.ValueEx);
                if (times > 0)
                {
                    SetBubbleEvent(false);
                    loadDs.ValueEx = (times - 1).ToString();
                }
            }
            catch
            {
                return;
            }
            finally
            {
                // Objects are released child first, in the reverse of the order they were taken
                // from the form.
                Memory.ReleaseComObject(loadDs);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Prepares choose-from-lists on matrix lines, and both cases depend on the line already
        /// having an item code.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cfl = itemEvent.CFL_Event;
            try
            {
                var cflUID = cfl.ChooseFromListUID;
                switch (cflUID)
                {
                    case "CFLRevCodes":
                        // The document is built from the form only to read one line. Row is
                        // 1-based and SetCurrentLine is 0-based, so matrix row 3 becomes line
                        // index 2.
                        IMaterialList doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OMatList) as IMaterialList;
                        ((UIUDOBean)doc).LoadFromForm(form);
                        ((IUDOChildBean)doc.Items).SetCurrentLine(itemEvent.Row - 1);
                        // With no item code there are no revisions to list, so the list is
                        // cancelled outright.
                        if (string.IsNullOrEmpty(doc.Items.U_ItemCode))
                        {
                            SetBubbleEvent(false);
                            return;
                        }
                        try
                        {
                            DataSelectorForm.FormUid = FormUID;
                            // Lists only active revisions of the line's item. The N or n prefix
                            // marks the literals as Unicode on HANA or on the other database type,
                            // and single quotes are doubled, so an item code A'B is written as
                            // 'A''B'.
                            DataSelectorForm.DataTable = string.Format(@"SELECT ""U_Code"", ""U_Description"", ""U_ValidFrom"", ""U_ValidTo"", ""U_Default"", ""U_IsCostingDefault"", ""U_IsMrpDefault"" FROM ""@DORBEFEN_IDT1"" WHERE ""U_Status"" = {0}'ACT' AND ""U_ParentItemCode"" = {0}'{1}'",
                            ConnectionHolder.DbType == Core.Connection.DatabaseType.HANA ? "N" : "n",
                            doc.Items.U_ItemCode.Replace("'", "''"));
                            DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelectorTitle", doc.Items.U_ItemCode);
                            DataSelectorForm.GridCaptions = new[] { Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_CodeColumn"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_DescriptionColumn"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_ValidFrom"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_ValidTo"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_Default"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_CostingDefault"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_MrpDefault") };
                            // The row is stored after the selector opens, and OnDataSelectionAfter
                            // reads it to know which line receives the chosen revision.
                            FormDispatcher.Dispatch("DataSelector").LoadForm();
                            DataSelectorRowNo = itemEvent.Row - 1;
                        }
                        finally
                        {
                            // This runs in a finally, so the built-in list is cancelled even if
                            // opening the selector throws; the DataSelector takes its place.
                            SetBubbleEvent(false);
                        }
                        break;
                    // The warehouse list is not replaced; its conditions are narrowed to
                    // warehouses derived from the line's item code before it opens.
                    case "CFLWhsCodes":
                        var conditions = form.ChooseFromLists;
                        var cflItemCodes = conditions.Item(cfl.ChooseFromListUID);
                        try
                        {
                        IMaterialList docv = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OMatList) as IMaterialList;
                        ((UIUDOBean)docv).LoadFromForm(form);
                        ((IUDOChildBean)docv.Items).SetCurrentLine(itemEvent.Row - 1);
                        if (string.IsNullOrEmpty(docv.Items.U_ItemCode))
                        {
                            SetBubbleEvent(false);
                            return;
                        }
                            cflItemCodes.SetConditions(PlantMaintenanceTools.GetWarehousesChooseFromListConditions(docv.Items.U_ItemCode));
                        }
                        finally
                        {
                            Memory.ReleaseComObject(cflItemCodes);
                            Memory.ReleaseComObject(conditions);
                        }
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(cfl);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Copies the first selected row of a choose-from-list into the header or the current
        /// matrix line, depending on which list was used.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cflEvent = itemEvent.CFL_Event;
            var selectedItems = cflEvent.SelectedObjects;
            try
            {
                if (form.Mode == BoFormMode.fm_FIND_MODE)
                {
                    // Finding so exit.
                    return;
                }
                if (selectedItems == null) // The click was on empty grid or on items outside chosen operand range etc.
                {
                    return;
                }
                // Rows is read only to check for an empty selection, and it is released separately
                // in its own finally.
                var cflRows = selectedItems.Rows;
                try
                {
                    if (cflRows.Count == 0) // User didn't select anything - clicked on white.
                    {
                        return;
                    }
                    // The form is frozen while the document is loaded and written back, and the
                    // matching finally unfreezes it even on the early returns below.
                    form.Freeze(true);
                    try
                    {
                        IMaterialList doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OMatList) as IMaterialList;
                        ((UIUDOBean)doc).LoadFromForm(form);
                        // The class is a header field, so no matrix line is selected before it is
                        // set.
                        if (cflEvent.ChooseFromListUID == "CFLClasses")
                        {
                            var value = selectedItems.GetValue("Code", 0).ToString();
                            if (string.IsNullOrEmpty(value))
                                return;
                            doc.U_Class = value;
                            ((UIUDOBean)doc).LoadToForm(form);
                            // Moving from OK to update mode lets the user save the change; other
                            // modes, such as add, are left as they are.
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        else if (cflEvent.ChooseFromListUID == "CFLItemCodes")
                        {
                            // Only the first selected row, index 0, is used even if several were
                            // picked.
                            var value = selectedItems.GetValue("ItemCode", 0).ToString();
                            var name = selectedItems.GetValue("ItemName", 0).ToString();
                            if (string.IsNullOrEmpty(value))
                                return;
                            ((IUDOChildBean)doc.Items).SetCurrentLine(itemEvent.Row - 1);
                            doc.Items.U_ItemCode = value;
                            doc.Items.U_Description = name;
                            // Revision, warehouse and UoM are cleared before defaults are looked
                            // up, so values from the previous item do not remain when the new item
                            // has no default.
                            doc.Items.U_RevisionCode = "";
                            var defaultRevision = PlantMaintenanceTools.GetItemDefaultRevision(value);
                            if (!string.IsNullOrEmpty(defaultRevision))
                            {
                                doc.Items.U_RevisionCode = defaultRevision;
                            }
                            doc.Items.U_WhsCode = "";
                            doc.Items.U_UoM = "";
                            // The lookup returns the default warehouse at index 0 and the default
                            // UoM at index 1, and each is applied only when non-empty.
                            var defaultUM = PlantMaintenanceTools.GetItemDefaultWarehouseAndUoM(value);
                            if (!string.IsNullOrEmpty(defaultUM[0]))
                            {
                                doc.Items.U_WhsCode = defaultUM[0];
                            }
                            if (!string.IsNullOrEmpty(defaultUM[1]))
                            {
                                doc.Items.U_UoM = defaultUM[1];
                            }
                            // The issue type is cleared and then set to "M", so a newly chosen
                            // item always ends with issue type "M".
                            doc.Items.U_IssueType = "";
                            if (string.IsNullOrEmpty(doc.Items.U_IssueType))
                            {
                                doc.Items.U_IssueType = "M";
                            }
                            ((UIUDOBean)doc).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        else if (cflEvent.ChooseFromListUID == "CFLUoMCodes")
                        {
                            var value = selectedItems.GetValue("UomCode", 0).ToString();
                            if (string.IsNullOrEmpty(value))
                                return;
                            ((IUDOChildBean)doc.Items).SetCurrentLine(itemEvent.Row - 1);
                            doc.Items.U_UoM = value;
                            ((UIUDOBean)doc).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        else if (cflEvent.ChooseFromListUID == "CFLWhsCodes")
                        {
                            var value = selectedItems.GetValue("WhsCode", 0).ToString();
                            if (string.IsNullOrEmpty(value))
                                return;
                            ((IUDOChildBean)doc.Items).SetCurrentLine(itemEvent.Row - 1);
                            doc.Items.U_WhsCode = value;
                            ((UIUDOBean)doc).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    finally
                    {
                        // Every return inside the try above passes through here, so the form is
                        // never left frozen.
                        form.Freeze(false);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(cflRows);
                }
            }
            finally
            {
                Memory.ReleaseComObject(selectedItems);
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Called when the DataSelector returns; it writes the chosen revision code into the line
        /// stored in DataSelectorRowNo.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                // This form object is taken only to read its type and is released at once; a
                // second reference is taken below for the edit.
                var typeForm = ConnectionHolder.Application.Forms.Item(FormUid);
                var formType = typeForm.TypeEx;
                Memory.ReleaseComObject(typeForm);
                if (formType == "DORBEFEN_MatList")
                {
                    var form = ConnectionHolder.Application.Forms.Item(FormUid);
                    try
                    {
                        form.Freeze(true);
                        // The data is keyed by row; only the first key is used, and an empty
                        // result leaves the form untouched but still runs the cleanup.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            IMaterialList doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OMatList) as IMaterialList;
                            ((UIUDOBean)doc).LoadFromForm(form);
                            ((IUDOChildBean)doc.Items).SetCurrentLine(DataSelectorRowNo);
                            // The U_Code column from the selector query is the revision code.
                            doc.Items.U_RevisionCode = (string)data[data.Keys[0]]["U_Code"];
                            ((UIUDOBean)doc).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are reported through ExceptionHandler instead of being raised to
                        // the caller.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        // The row is reset and the selector state disposed on every path, so the
                        // next revision selection starts fresh.
                        DataSelectorRowNo = -1;
                        form.Freeze(false);
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                        Memory.ReleaseComObject(form);
                    }
                }
            }
        }

        /// <summary>
        /// A press on ClsCodeLnk opens the DORBEFEN_Class form only when the header has a class;
        /// otherwise the press goes on unchanged.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "ClsCodeLnk")
                {
                    IMaterialList doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OMatList) as IMaterialList;
                    ((UIUDOBean)doc).LoadFromForm(form);
                    if (string.IsNullOrEmpty(doc.U_Class))
                        return;
                    FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// A link press on the RevCode column opens the item details record for the line's item
        /// instead of the default link target.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "DORBEFEN_MLT1" && itemEvent.ColUID == "RevCode")
                {
                    try
                    {
                        IMaterialList doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OMatList) as IMaterialList;
                        ((UIUDOBean)doc).LoadFromForm(form);
                        ((IUDOChildBean)doc.Items).SetCurrentLine(itemEvent.Row - 1);
                        if (string.IsNullOrEmpty(doc.Items.U_ItemCode))
                        {
                            return;
                        }
                        // An empty result means the item has no item details record, and nothing
                        // is opened.
                        string DocumentEntry = PlantMaintenanceTools.GetItemDetailsId(doc.Items.U_ItemCode);
                        if (string.IsNullOrEmpty(DocumentEntry))
                        {
                            return;
                        }
                        // The opened form is chosen by the item details entry, not by the revision
                        // code shown in the cell.
                        FormOpener.OpenMasterDataForm("DORBEFEN_1", DocumentEntry, ObjectTypes.DORBEFEN_OItemDetails, false);
                    }
                    finally
                    {
                        // The default link action is cancelled on every path, including when the
                        // line has no item code or no details record.
                        SetBubbleEvent(false);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs only when one of the listed items really changed; other validations pass through
        /// untouched.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IMaterialList doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OMatList) as IMaterialList;
                    ((UIUDOBean)doc).LoadFromForm(form);
                    // The code control is set only when the document already has a Code, and any
                    // failure in it is ignored so that validation still completes.
                    if (!string.IsNullOrEmpty(doc.Code))
                    {
                        try
                        {
                            PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "DescTbx");
                        }
                        catch
                        {
                            //do nothing
                        }
                    }
                    ((UIUDOBean)doc).LoadToForm(form);
                }
                finally
                {
                    // Unfreezing and releasing happen even if loading or writing the document
                    // throws.
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }
        /// <summary>
        /// Events from any other form type are not handled here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_MatList";
        }

    }
}
