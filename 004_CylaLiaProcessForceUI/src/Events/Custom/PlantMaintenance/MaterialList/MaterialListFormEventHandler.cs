/*
 * Handles item events on forms of type "DORBEFEN_MatList": matrix loading, choose-from-list picks,
 * link and button presses, and validation of changed fields. Most handlers follow one pattern:
 * create a material list document through UdoFactoryClass, fill it with LoadFromForm, change a
 * header field or one matrix line, write it back with LoadToForm, and move the form from OK to
 * update mode. Revision codes are picked in a shared DataSelector form. OnChooseFromListBefore
 * sets up its query and stores the matrix row in DataSelectorRowNo, and OnDataSelectionAfter later
 * fills that row and resets the field to -1. COM objects taken from the event or form are released
 * in finally blocks.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Messages;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using CylaLia.Core.UI.Attributes;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    /// <summary>
    /// The attribute names the form type these events are enabled for, and HandleEvent compares
    /// against the same string.
    /// </summary>
    [EnableEvent("DORBEFEN_MatList")]
    internal class MaterialListFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// DataSelectorRowNo is -1 whenever no matrix row is waiting for a revision pick.
        /// ItemsToValidate holds the item UIDs for which OnValidateAfter reloads the document after
        /// a change.
        /// </summary>
        public MaterialListFormEventHandler() : base()
        {
            DataSelectorRowNo = -1;
            ItemsToValidate = new List<string>(1);
            ItemsToValidate.Add("ClsCodeTbx");
            ItemsToValidate.Add("ClsCodeTbx");
            ItemsToValidate.Add("DORBEFEN_MLT1");
        }

        /// <summary>
        /// Treats the "Load" user data source as a countdown. While it parses to a positive number,
        /// each matrix load is cancelled and the count drops by one. Starting from "2", the first
        /// two loads are cancelled, leaving "1" and then "0", and the third load goes ahead. Text
        /// that does not parse lets the load proceed, and any exception is swallowed.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var userDataSource = userDataSources.Item("Load");
            try {
                
                int LoadValue;
                if (int.TryParse(userDataSource.ValueEx, out LoadValue))
                {
                    if (LoadValue > 0)
                    {
                        SetBubbleEvent(false);
                        userDataSource.ValueEx = (LoadValue - 1).ToString();
                    }
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                // Released in reverse order of acquisition, so each child object goes before the
                // object it was taken from.
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }//OnMatrixLoadBefore

        /// <summary>
        /// Runs before a choose-from-list opens. It diverts the revision code list to the
        /// DataSelector form and narrows the warehouse list to the row's item.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cfl_event = itemEvent.CFL_Event;
            try
            {
                switch (cfl_event.ChooseFromListUID)
                {
                    case "CFLRevCodes":

                        IMaterialList maintenanceListBean = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaterialList);
                        maintenanceListBean.LoadFromForm(form);
                        maintenanceListBean.Items.SetCurrentLine(itemEvent.Row - 1);
                        // A row without an item code has no revisions to show, so the list is
                        // cancelled and nothing opens.
                        if (string.IsNullOrEmpty(maintenanceListBean.Items.U_ItemCode))
                        {
                            SetBubbleEvent(false);
                            return;
                        }

                        try
                        {
                            UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = FormUID;
                            // Lists the active revisions whose parent is the row's item. The
                            // literal prefix is N on SQL Server and lowercase n on other
                            // databases. Single quotes are doubled, so an item code A'B is written
                            // as A''B inside the literal.
                            UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = string.Format("SELECT \"U_Code\", \"U_Description\", \"U_ValidFrom\", \"U_ValidTo\", \"U_Default\", \"U_IsCostingDefault\", \"U_IsMrpDefault\" FROM \"@DORBEFEN_IDT1\" WHERE \"U_Status\" = {0}'ACT' AND \"U_ParentItemCode\" = {0}'{1}'", CylaLia.Core.Connection.ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.SQLServer ? "N" : "n", maintenanceListBean.Items.U_ItemCode.Replace("'", "''"));
                            UI.Forms.Custom.DataSelector.DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelectorTitle", maintenanceListBean.Items.U_ItemCode);
                            // Seven captions, one for each selected column in the same order:
                            // code, description, valid from, valid to, default, costing default
                            // and MRP default.
                            UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new[] {CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_CodeColumn"),
                                                                                               CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_DescriptionColumn"),
                                                                                               CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_ValidFrom"),
                                                                                               CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_ValidTo"),
                                                                                               CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_Default"),
                                                                                               CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_CostingDefault"),
                                                                                               CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_MrpDefault")};
                            Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                            // Remembered as a 0-based line so that OnDataSelectionAfter knows
                            // which row receives the chosen code.
                            DataSelectorRowNo = itemEvent.Row - 1;
                        }
                        finally
                        {
                            // Cancelling in finally keeps the standard list closed even if
                            // building or opening the selector throws.
                            SetBubbleEvent(false);
                        }
                        break;

                    case "CFLWhsCodes":
                        var cfls = form.ChooseFromLists;
                        var WhsCfl = cfls.Item(cfl_event.ChooseFromListUID);
                        // The list UID is still the original one here, so cfls.Item fetches this
                        // warehouse list. Both COM objects are released in the finally below, even
                        // on the early return.
                        try
                        {

                        IMaterialList maintenanceListBean1 = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaterialList);
                        maintenanceListBean1.LoadFromForm(form);
                        maintenanceListBean1.Items.SetCurrentLine(itemEvent.Row - 1);
                        if (string.IsNullOrEmpty(maintenanceListBean1.Items.U_ItemCode))
                        {
                            SetBubbleEvent(false);
                            return;
                        }
                            // The conditions are built from the row's item code and applied before
                            // the list opens, so only the warehouses they allow are offered.
                            WhsCfl.SetConditions(PlantMaintenanceTools.GetWarehousesChooseFromListConditions(maintenanceListBean1.Items.U_ItemCode));

                        }
                        finally
                        {
                            Memory.ReleaseComObject(WhsCfl);
                            Memory.ReleaseComObject(cfls);
                        }
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(cfl_event);
                Memory.ReleaseComObject(form);
            }
        }//OnChooseFromListBefore

        /// <summary>
        /// Writes the first selected record (index 0) into the document. Any further selected rows
        /// are ignored. Nothing happens in find mode, with no selection, or with zero rows.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cfl_event = itemEvent.CFL_Event;
            var selectedObjects = cfl_event.SelectedObjects;
            try
            {
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE || selectedObjects == null)
                    return;

                var rows = selectedObjects.Rows;
                try
                {
                    if (rows.Count == 0)
                        return;

                    try {
                        // The form stays frozen while fields are rewritten and is unfrozen in
                        // finally, which also runs on the early returns below.
                        form.Freeze(true);
                        IMaterialList row = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaterialList);
                        row.LoadFromForm(form, true);

                        // A class pick sets the header field U_Class, and the matrix is not
                        // touched.
                        if (cfl_event.ChooseFromListUID == "CFLClasses")
                        {
                            string classCode = selectedObjects.GetValue("Code", 0).ToString();
                            if (string.IsNullOrEmpty(classCode))
                                return;

                            row.U_Class = classCode;
                            row.LoadToForm(form);
                            // OK mode becomes update mode so the change can be saved; add and
                            // other modes are left as they are.
                            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;

                        }
                        else if (cfl_event.ChooseFromListUID == "CFLItemCodes")
                        {
                            // An item pick fills code and name, then resets revision, warehouse,
                            // UoM and issue type before applying defaults. This way no values from
                            // the previous item remain.
                            string itemCode = selectedObjects.GetValue("ItemCode", 0).ToString();
                            string itemName = selectedObjects.GetValue("ItemName", 0).ToString();
                            if (string.IsNullOrEmpty(itemCode))
                                return;

                            row.Items.SetCurrentLine(itemEvent.Row - 1);
                            row.Items.U_ItemCode = itemCode;
                            row.Items.U_Description = itemName;
                            row.Items.U_RevisionCode = "";

                            // The default revision is used only when one is found; otherwise the
                            // revision stays blank.
                            var defaultedRevision = MaintainableItemTools.GetDefaultRevision("", itemCode);
                            if (!string.IsNullOrEmpty(defaultedRevision))
                                row.Items.U_RevisionCode = defaultedRevision;

                            row.Items.U_WhsCode = "";
                            row.Items.U_UoM = "";
                            // Index 0 of the result holds the warehouse and index 1 the UoM. Each
                            // is applied only when it is non-empty.
                            var defaultedWhsAndUoM = MaintainableItemTools.GetItemDefaultWarehouseAndUoM("", itemCode);
                            if (!string.IsNullOrEmpty(defaultedWhsAndUoM[0]))
                                row.Items.U_WhsCode = defaultedWhsAndUoM[0];

                            if (!string.IsNullOrEmpty(defaultedWhsAndUoM[1]))
                                row.Items.U_UoM = defaultedWhsAndUoM[1];

                            row.Items.U_IssueType = "";

                            // The issue type was just cleared, so this check always passes and a
                            // newly picked item gets issue type "M".
                            if (string.IsNullOrEmpty(row.Items.U_IssueType))
                                row.Items.U_IssueType = "M";

                            row.LoadToForm(form);

                            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                        else if (cfl_event.ChooseFromListUID == "CFLUoMCodes")
                        {
                            // UoM and warehouse picks change only their own column of the current
                            // row.
                            string uomCode = selectedObjects.GetValue("UomCode", 0).ToString();
                            if (string.IsNullOrEmpty(uomCode))
                                return;
                            row.Items.SetCurrentLine(itemEvent.Row - 1);
                            row.Items.U_UoM = uomCode;
                            row.LoadToForm(form);

                            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;

                        }
                        else if (cfl_event.ChooseFromListUID == "CFLWhsCodes")
                        {
                            string WhsCode = selectedObjects.GetValue("WhsCode", 0).ToString();
                            if (string.IsNullOrEmpty(WhsCode))
                                return;
                            row.Items.SetCurrentLine(itemEvent.Row - 1);
                            row.Items.U_WhsCode = WhsCode;
                            row.LoadToForm(form);

                            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(rows);
                }
            }
            finally
            {
                Memory.ReleaseComObject(selectedObjects);
                Memory.ReleaseComObject(cfl_event);
                Memory.ReleaseComObject(form);
            }
        }//OnChooseFromListAfter

        /// <summary>
        /// Receives the DataSelector result. It acts only while DataSelectorHolder has a form UID
        /// and the form found by FormUid is a material list; any other form is released at once.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, System.Collections.Generic.SortedList<int, System.Collections.Generic.Dictionary<string, object>> data)
        {
            if (!string.IsNullOrEmpty(CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.FormUid))
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);              
                if (form.TypeEx == "DORBEFEN_MatList")
                {
                    try
                    {
                        form.Freeze(true);
                        // data is keyed by int, and only the first entry's "U_Code" is used. An
                        // empty result writes nothing, but the cleanup in finally still runs.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            IMaterialList row = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaterialList);
                            row.LoadFromForm(form, true);

                            // This is the row stored by OnChooseFromListBefore; the document was
                            // reloaded from the form, so the line index refers to the current
                            // matrix.
                            row.Items.SetCurrentLine(DataSelectorRowNo);
                                row.Items.U_RevisionCode = (string)data[data.Keys[0]]["U_Code"];
                            row.LoadToForm(form);
                            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    catch (System.Exception e)
                    {
                        // Errors are registered with the exception handler instead of being
                        // thrown, so the cleanup below always completes.
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        // Resetting the row to -1 and disposing the selector form and holder lets
                        // the next revision pick start from a clean state.
                        DataSelectorRowNo = -1;
                        form.Freeze(false);
                        Forms.Custom.DataSelector.DataSelectorForm.Dispose();
                        Core.UI.Tools.DataSelector.DataSelectorHolder.Dispose();
                        Memory.ReleaseComObject(form);
                    }
                }//if (form.TypeEx == "DORBEFEN_MatList")
                else
                    Memory.ReleaseComObject(form);
            }//if (!string.IsNullOrEmpty(CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.FormUid))
        }//OnDataSelectionAfter

        /// <summary>
        /// The class link button opens the "DORBEFEN_Class" form only when the header has a class
        /// code. The press itself is never cancelled.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try {

                    if (itemEvent.ItemUID == "ClsCodeLnk")
                    {
                        IMaterialList row = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaterialList);
                        row.LoadFromForm(form);
                        if (!string.IsNullOrEmpty(row.U_Class))
                            Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                    }

            }
            finally
            {
                Memory.ReleaseComObject(form);
            }

        }//OnItemPressedBefore

        /// <summary>
        /// A link press in the RevCode column opens the plant maintenance item master data form for
        /// the row's item. The item is found through its details ID. Without an item code or ID
        /// nothing opens, but the default link action is cancelled in every case.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try {
                    if (itemEvent.ItemUID == "DORBEFEN_MLT1" && itemEvent.ColUID == "RevCode")
                    {
                        try
                        {
                            IMaterialList row = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaterialList);
                            row.LoadFromForm(form);
                            row.Items.SetCurrentLine(itemEvent.Row - 1);
                            if (string.IsNullOrEmpty(row.Items.U_ItemCode))
                                return;

                            string ItemID = PlantMaintenanceTools.GetItemDetailsId(row.Items.U_ItemCode);
                            if (string.IsNullOrEmpty(ItemID))
                                return;

                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_1", ItemID, API.Core.ObjectTypes.PlantMaintenanceItem, false);
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                    }

            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }//OnMatrixLinkPressedBefore

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only changes to the UIDs in ItemsToValidate trigger a reload; other validations pass
            // through untouched.
            if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try {
                    form.Freeze(true);
                    IMaterialList row = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaterialList);
                    // The matrix is flushed first, so the cell just typed is read and written back.
                    row.LoadFromForm(form, true);
                    // When the document already has a Code, the code and description text boxes
                    // are adjusted through SetCodeControl. Failures there are ignored so that the
                    // write-back still happens.
                    if (!string.IsNullOrEmpty(row.Code))
                    {
                        try
                        {
                            PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "DescTbx");
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                    // Writes the reloaded document back, including any value just typed into the
                    // matrix.
                    row.LoadToForm(form);

                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }//OnValidateAfter

        /// <summary>
        /// Returns true only for forms whose type is "DORBEFEN_MatList", so these handlers never
        /// run on other forms.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
           return !(itemEvent.FormTypeEx != "DORBEFEN_MatList");
        }

    }//class
}
