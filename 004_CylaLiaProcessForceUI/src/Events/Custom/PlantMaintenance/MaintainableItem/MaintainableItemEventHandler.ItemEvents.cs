/*
 * Keeps a maintainable item form in step with what the user does on it: combo changes, button and
 * checkbox presses, tab switches, attachment double-clicks, validation and form status changes.
 * Most handlers follow one cycle: build an empty item document from the factory, fill it with
 * LoadFromForm, adjust fields or control access through MaintainableItemUITools, and write it back
 * with LoadToForm, usually inside Freeze(true)/Freeze(false) with COM objects released in finally
 * blocks. The before and after double-click handlers on the attachment Path column share the
 * static MaintainableItemForm.IsFileDialogDisplayed flag, so the before handler must run first.
 * ShowPhysicalMetrsMiCodes fills static DataSelectorForm inputs and this class's static selector
 * fields, then opens the selector form.
 */
using System;
using System.IO;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ObjectData;
using CylaLia.ProcessForce.API.Documents.ObjectData.ChildTables;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Forms.Custom.BasicInitialization;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using System.Collections.Generic;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Common;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    internal partial class MaintainableItemEventHandler : ApplicationItemEvent
    {
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.Items Items = form.Items;
            try
            {
                // Exits unless the selection actually changed the value, so picking the same entry
                // again does not rebuild the meter controls.
                if (!itemEvent.ItemChanged) return;
                if (itemEvent.ItemUID == "ItmTypeCmb")
                {
                    // A new empty document is filled from the form's current values, so the UI
                    // tools see any unsaved edits and not stored data.
                    IMaintainableItem maintainableItem = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPMI);
                    maintainableItem.LoadFromForm(form, true);

                    // Writing the document back after the tools run carries any field changes they
                    // made onto the form.
                    MaintainableItemUITools.SetMeterCharacteristicControls(form, maintainableItem);
                    maintainableItem.LoadToForm(form);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    // Copies six identifying and assignment fields from this item into a newly
                    // opened maintenance order form. The order is loaded from its own form first,
                    // so LoadToForm keeps that form's other values.
                    case "CrMtOrdBtn"://prepare data for maintenance order
                        IMaintainableItem maintainableItem1 = UdoFactoryClass.CreateDocument("",ObjectTypes.DORBEFEN_OPMI);
                        maintainableItem1.LoadFromForm(form);

                        // The new order form is frozen while it is read and rewritten. The finally
                        // block unfreezes and releases it even if a copy step throws.
                        SAPbouiCOM.Form order = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MainOrd").LoadForm();
                        try
                        {
                            order.Freeze(true);
                            IMaintenanceOrder maintenanceOrder = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPMO);
                            maintenanceOrder.LoadFromForm(order);

                            maintenanceOrder.U_MICode = maintainableItem1.Code;
                            maintenanceOrder.U_MIName = maintainableItem1.U_Description;
                            maintenanceOrder.U_MIClassCode = maintainableItem1.U_MIClass;
                            maintenanceOrder.U_MICategoryCode = maintainableItem1.U_MICategory;
                            maintenanceOrder.U_AssignedBy = maintainableItem1.U_AssignedBy;
                            maintenanceOrder.U_AssignedTo = maintainableItem1.U_AssignedTo;
                            maintenanceOrder.LoadToForm(order);
                        }
                        finally
                        {
                            order.Freeze(false);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(order);
                        }
                        break;

                    case "AssgndOCbx":
                        IMaintainableItem maintainableItem3 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPMI);
                        maintainableItem3.LoadFromForm(form);

                        // When the assigned-objects checkbox ends up unchecked, the dependent
                        // fields are cleared and written back before control access is set. This
                        // way no leftover values stay in fields that may become inaccessible.
                        if (maintainableItem3.U_AssignedObjects == YesNoType.ynNo)
                        {
                            MaintainableItemUITools.ClearAssignedObjectsFields(maintainableItem3);
                            maintainableItem3.LoadToForm(form);
                        }

                        MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, maintainableItem3);
                        break;
                    case "ParFzdCbx":
                        // Toggling this checkbox recomputes the meter characteristic controls the
                        // same way a change of the item type combo does.
                        IMaintainableItem maintainableItem4 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPMI);
                        maintainableItem4.LoadFromForm(form);

                        MaintainableItemUITools.SetMeterCharacteristicControls(form, maintainableItem4);

                        maintainableItem4.LoadToForm(form);
                        break;
                    default:
                        // Any other pressed item goes to ChangeFolder. Ids that are not tab names
                        // match no case there, so they only set the form's Settings to be
                        // released.
                        ChangeFolder(form, itemEvent.ItemUID);
                        break;
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Works only on the Path column of the attachments matrix.
            if (itemEvent.ItemUID == "DORBEFEN_MIT2" && itemEvent.ColUID == "Path")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IMaintainableItem maintainableItem = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPMI);
                    maintainableItem.LoadFromForm(form);
                    maintainableItem.Attachments.SetCurrentLine(itemEvent.Row - 1);
                    if (!String.IsNullOrEmpty(maintainableItem.Attachments.U_Path))
                    {
                        // If the line already has a directory, the Path cell gets the full file
                        // path for the rest of the double-click. For example, "Docs" plus "a.pdf"
                        // gives "Docs\a.pdf". The after handler takes this back to the directory.
                        maintainableItem.Attachments.U_Path = Path.Combine(maintainableItem.Attachments.U_Path, maintainableItem.Attachments.U_FileName);
                        maintainableItem.LoadToForm(form);
                    }
                    else
                    {
                        // An empty path sets the shared flag that tells OnDoubleClickAfter to
                        // treat the new cell value as a newly chosen file.
                        MaintainableItemForm.IsFileDialogDisplayed = true;
                         }
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }


        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "DORBEFEN_MIT2" && itemEvent.ColUID == "Path")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IMaintainableItem maintainableItem = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPMI);
                    maintainableItem.LoadFromForm(form);

                    // The flag is reset at once, so a later double-click on a line that has a path
                    // does not take this branch.
                    if (MaintainableItemForm.IsFileDialogDisplayed)
                    {
                        MaintainableItemForm.IsFileDialogDisplayed = false;
                        maintainableItem.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        // Splits the full path in the cell into directory and file name and stamps
                        // today's date. For example, "Docs\a.pdf" gives U_Path "Docs" and
                        // U_FileName "a.pdf". If the path is still empty, the line is left as it
                        // is.
                        if (!String.IsNullOrEmpty(maintainableItem.Attachments.U_Path))
                        {
                            var path = maintainableItem.Attachments.U_Path;
                            maintainableItem.Attachments.U_Path = System.IO.Path.GetDirectoryName(path);
                            maintainableItem.Attachments.U_AttDate = DateTime.Today;
                            maintainableItem.Attachments.U_FileName = System.IO.Path.GetFileName(path);
                            // Flags the form as changed so the attachment is saved. In add mode
                            // the form already saves new data, so its mode is kept.
                            if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                    else // user clicked cancel
                    {
                        maintainableItem.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        // Takes back the full path written by OnDoubleClickBefore. For example,
                        // "Docs\a.pdf" returns to "Docs".
                        maintainableItem.Attachments.U_Path = System.IO.Path.GetDirectoryName(maintainableItem.Attachments.U_Path);
                    }
                    maintainableItem.LoadToForm(form);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Recomputes the access of the assigned-objects controls whenever the form's status
        /// changes. Access then follows the checkbox for the record now shown.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            IMaintainableItem maintainableItem = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPMI);
            maintainableItem.LoadFromForm(form);

            MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, maintainableItem);
        }
    

        //Validating
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
            { }

        }
        /// <summary>
        /// Tidies the item after an edited field loses focus, but only for ids listed in
        /// ItemsToValidate.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Never in find mode, where the values written back would become search criteria.
            if (itemEvent.ItemChanged && itemEvent.FormMode != (int)SAPbouiCOM.BoFormMode.fm_FIND_MODE)
            {
                if (ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        IMaintainableItem maintainableItem = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPMI);
                        // The whole item is read and written back once, so every dependent-field
                        // rule below applies together, whichever listed field was edited.
                        maintainableItem.LoadFromForm(form, true);

                        // SAP Business One stores an empty date as 1899-12-30, so that value, like
                        // MinValue and MaxValue, is treated as unset and replaced with today. The
                        // date itself is compared, so the check does not depend on the current
                        // culture.
                        if (maintainableItem.U_CommissionDate == DateTime.MinValue ||
                            maintainableItem.U_CommissionDate == DateTime.MaxValue ||
                            maintainableItem.U_CommissionDate.Date == new DateTime(1899, 12, 30))

                            maintainableItem.U_CommissionDate = System.DateTime.Today;

                        // When a key field is empty, the values that depend on it are cleared. For
                        // example, removing the parent code also blanks the parent name and sets
                        // the parent type to mitNA.
                        if (String.IsNullOrEmpty(maintainableItem.U_ParentMICode))
                        {
                            maintainableItem.U_ParentMIName = "";
                            maintainableItem.U_ParentMIType = MaintainableItemType.mitNA;
                        }
                        if (String.IsNullOrEmpty(maintainableItem.U_ItemCode))
                        {
                            maintainableItem.U_ItemName = "";
                            maintainableItem.U_RevisionCode = "";
                            maintainableItem.U_EquipmentCard = "";
                        }
                        // A category belongs to a class, so clearing the class also clears the
                        // category.
                        if (string.IsNullOrEmpty(maintainableItem.U_MIClass))
                        {
                            maintainableItem.U_MICategory = "";
                        }
                        if (string.IsNullOrEmpty(maintainableItem.U_FixedAssetNo))
                        {
                            maintainableItem.U_FixedAssetName = "";
                        }
                        maintainableItem.LoadToForm(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for events from forms whose FormTypeEx is "DORBEFEN_MainItem".
            // Events from every other form give false.
            return itemEvent.FormTypeEx == "DORBEFEN_MainItem";
        }

        /// <summary>
        /// Writes text straight into an EditText item, bypassing the document cycle. The EditText,
        /// the item and the Items collection are all released after the write.
        /// </summary>
        private void SetTextBoxValue(SAPbouiCOM.Form form, string itemId, string value)
        {
            var Items = form.Items;
            var item = Items.Item(itemId);
            var editText = item.Specific as SAPbouiCOM.EditText;
            try
            {
                editText.Value = value;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(editText);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Items);
            }
        }

        /// <summary>
        /// Sets the form's Settings for the selected tab. Tabs with a matrix enable Settings and
        /// point it at their matrix, for example AttTab at DORBEFEN_MIT2. MiDetTab, FinTab and
        /// RmkTab disable it.
        /// </summary>
        private void ChangeFolder(SAPbouiCOM.Form form, string itemId)
        {
            var settings = form.Settings;
            try
            {
                // Each known tab freezes the form itself. The finally block always calls
                // Freeze(false) and releases the Settings object, and an id that matches no case
                // changes nothing else.
                switch (itemId)
                {
                    case "MiDetTab":
                        form.Freeze(true);
                        settings.Enabled = false;
                        break;
                    case "EffMetTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MIT1";
                        break;
                    case "FinTab":
                        form.Freeze(true);
                        settings.Enabled = false;
                        break;
                    case "RmkTab":
                        form.Freeze(true);
                        settings.Enabled = false;
                        break;
                    case "ActTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MIT3";
                        break;
                    case "AttTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MIT2";
                        break;
                    case "PointsTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MIT4";
                        break;
                    case "AspectsTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MIT5";
                        break;
                    case "AspPonsTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MIT6";
                        break;
                    case "CondsTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MIT7";
                        break;
                    // InsPntTab disables Settings and then selects the PointsTab folder instead,
                    // so the user lands on the points tab.
                    case "InsPntTab":
                        form.Freeze(true);

                        settings.Enabled = false;
                        var Items = form.Items;
                        var item = Items.Item("PointsTab");
                        var folder = item.Specific as SAPbouiCOM.Folder;
                        try
                        {
                            folder.Select();
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(folder);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Items);
                        }
                        break;
                }
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(settings);
            }
        }

        private static string GetEffectiveMeterUnitType(string emType)
        {
            CylaLia.Core.DI.Database.QueryManager manager = new CylaLia.Core.DI.Database.QueryManager();
            manager.SimpleTableName = "@DORBEFEN_OEMT";
            manager.SetSimpleResultFields("U_MeterUnit");
            manager.SetSimpleWhereFields("Code");
            // The using block disposes the recordset on both return paths.
            using (CylaLia.Core.DI.Database.CTRecordset rs = manager.ExecuteSimpleParameters("", emType))
            {
                if (rs.RecordCount > 0)
                    return rs.Fields.Item("U_MeterUnit").Value;
                return "";
            }
        }

        /// <summary>
        /// Returns the non-blank insID values of the equipment cards query for an item code. With
        /// no rows it returns an empty list, never null.
        /// </summary>
        private List<string> GetEquipmentCards(string itemCode)
        {
            var qm = new CylaLia.Core.DI.Database.QueryManager();
            // Doubles single quotes before the code is formatted into the query text. For example,
            // A'1 becomes A''1. A null code gives null, which string.Format renders as empty text.
            qm.CommandText = string.Format(MaintainableItemQueries.GetEquipmentCards, itemCode?.Replace("'", "''"));
            List<string> result = new List<string>();
            using (var rs = qm.Execute())
            {
                var total = rs.RecordCount;
                if (total == 0)
                    return result;
                // Walks exactly RecordCount rows and calls MoveNext after each. Blank values are
                // skipped without ending the loop, so three rows with one blank give a list of
                // two.
                for (int i = 0; i < total; i++)
                {
                    string value = rs.Fields.Item("insID").Value.ToString();
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        result.Add(value);
                    }

                    rs.MoveNext();
                }
                return result;
            }
        }

        /// <summary>
        /// Static, so one value is shared by every handler instance. ShowPhysicalMetrsMiCodes sets
        /// it to "PhysicalMeterConnection" before opening the selector.
        /// </summary>
        public static string DataSelectorType = "";

        /// <summary>
        /// The effective meters row the selector was opened for. It stays -1 until
        /// ShowPhysicalMetrsMiCodes first runs.
        /// </summary>
        public static int DataSelectorRowNo = -1;

        /// <summary>
        /// Opens the data selector with physical meters that match the effective meter type on the
        /// given row. Every static input, this class's two fields and DataSelectorForm's
        /// properties, is set before the selector form is dispatched.
        /// </summary>
        public static void ShowPhysicalMetrsMiCodes(SAPbouiCOM.Form form, int rowNumber)
        {
            DataSelectorType = "PhysicalMeterConnection";
            DataSelectorRowNo = rowNumber;
            var docEx = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.eMaintainableItem);
            docEx.LoadFromForm(form);
            // rowNumber is passed to SetCurrentLine unchanged, so it must already be a line index
            // of the effective meters table.
            docEx.EffectiveMeters.SetCurrentLine(rowNumber);

            // Records the calling form's unique id on the selector.
            DataSelectorForm.FormUid = form.UniqueID;
            var physicalMeters = new CylaLia.Core.DI.Database.QueryManager { CommandText = MaintainableItemQueries.GetPhysicalMICodes };
            // The query's Meter parameter is the effective meter type on that row. The prepared
            // SQL becomes the selector's DataTable.
            physicalMeters.AddParameter("Meter", docEx.EffectiveMeters.U_EMType);
            DataSelectorForm.DataTable = physicalMeters.GetPreparedSQL();
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelectorTitle");
            DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_CodeColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_NameColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_TypeColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_TypeColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_StatusColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_StatusColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_ResourceCodeColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_ItemCodeColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_EquipmentCardColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_FixedAssetNoColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_EntryType")};
            // One flag for each of the eleven captions, by position. The third caption (type) and
            // the fifth (status) are hidden, and every other column is shown.
            DataSelectorForm.GridVisibles = new bool[] { true, true, false, true, false, true, true, true, true, true, true };
            Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
        }
    }
}
