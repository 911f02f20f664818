/*
 * Static helpers for the maintainable-item form in the SAP Business One UI (SAPbouiCOM). They read
 * lookup data through QueryManager to fill a revision combo box, find a selected matrix row and
 * fetch codes, categories and equipment items. They also set which header controls are editable,
 * based on the form mode, the maintainable item's assigned-object fields and a permission check.
 * For the effective-meters matrix they build one CommonSetting XML document and apply it in a
 * single call. Matrix column indexes are cached per form in FormDataHolder and built lazily on
 * first use. Every COM wrapper taken from the form is released in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Queries.PlantMaintenance;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using FormTools = CylaLia.ProcessForce.API.UI.Tools.FormTools;
using static CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem.MaintainableItemForm.Controls.EffectiveMeters;
using static CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem.MaintainableItemForm.Controls.EffectiveMeters.Columns;
using MaintainableItemObject = CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItem;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    internal partial class MaintainableItemUITools
    {
        /// <summary>
        /// Replaces all entries of the RevCodeCmb combo box with the active revisions of the given
        /// item. The query runs before any form objects are fetched.
        /// </summary>
        internal static void LoadItemRevisions(Form form, string itemCode)
        {
            var itemRevs = GetItemRevisions(itemCode);
            var items = form.Items;
            var cmbItem = items.Item("RevCodeCmb");
            var cmb = (ComboBox)cmbItem.Specific;
            var validValues = cmb.ValidValues;
            try
            {
                // Removes entries from the last index down to 0, so earlier indexes are unaffected
                // by each removal; with 3 entries the order is 2, 1, 0.
                for (var i = validValues.Count - 1; i >= 0; i--)
                    validValues.Remove(i, BoSearchKey.psk_Index);
                // Each dictionary key becomes the stored value and its description becomes the
                // displayed text.
                foreach (var rev in itemRevs)
                    validValues.Add(rev.Key, rev.Value);
            }
            finally
            {
                // Runs even if removing or adding a value throws, so no COM wrapper is left
                // unreleased.
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(cmb);
                Memory.ReleaseComObject(cmbItem);
                Memory.ReleaseComObject(items);
            }
        }

        internal static Dictionary<string, string> GetItemRevisions(string itemCode)
        {
            var res = new Dictionary<string, string>(1);

            var qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_IDT1";
            qm.SetSimpleResultFields("U_Code", "U_Description");
            qm.SetSimpleWhereFields("U_ParentItemCode", "U_Status");
            // The last two arguments bind in order to the where fields: itemCode to
            // U_ParentItemCode and "ACT" to U_Status.
            using (var rs = qm.ExecuteSimpleParameters("", itemCode, "ACT"))
            {
                var recordCount = rs.RecordCount;
                if (recordCount == 0)
                    return res;
                // Reads the current record and then advances, so the loop visits exactly
                // RecordCount records.
                for (var i = 0; i < recordCount; i++)
                {
                    var revCode = rs.Fields.Item("U_Code").Value;
                    var rovName = rs.Fields.Item("U_Description").Value;
                    res.Add(revCode, rovName);
                    rs.MoveNext();
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the 1-based number of the first selected row, or -1 when no row is selected or
        /// the matrix is empty. For example, with 5 rows where rows 3 and 4 are selected, the
        /// result is 3.
        /// </summary>
        internal static int GetSelectedRow(Form form, string matrixId)
        {
            var items = form.Items;
            var matrixItem = items.Item(matrixId);
            var matrix = (Matrix)matrixItem.Specific;
            try
            {
                var selectedRow = -1;
                for (var i = 1; i <= matrix.RowCount; i++)
                {
                    if (!matrix.IsRowSelected(i)) continue;
                    selectedRow = i;
                    break;
                }
                return selectedRow;
            }
            finally
            {
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(matrixItem);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Returns the Code of the first row where column equals value, or "" when no row matches.
        /// If several rows match, only the first one is read.
        /// </summary>
        internal static string GetDatabaseCode(string table, string column, string value)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = table;
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields(column);
            using (var rs = qm.ExecuteSimpleParameters("", value))
            {
                if (rs.RecordCount == 0)
                    return "";
                return rs.Fields.Item("Code").Value.ToString();
            }
        }

        /// <summary>
        /// Only add, OK and update modes are handled; in any other mode, such as find, the method
        /// returns without changing anything.
        /// </summary>
        internal static void SetAssignedObjectsControlsAccess(Form form, IMaintainableItem udo)
        {
            if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_OK_MODE &&
                form.Mode != BoFormMode.fm_UPDATE_MODE) return;

            // Freezes the form while several attribute changes are applied; the finally block
            // unfreezes it even on failure.
            form.Freeze(true);

            var items = form.Items;
            try
            {

                var assignmentCompleted = false;
                var udoIsAssigned = false;
                var udoItemIsSet = false;
                var udoItemIsResource = false;
                var enableParametersFreezed = false;

                var isNew = form.Mode == BoFormMode.fm_ADD_MODE;

                var equipmentFields =
                    new List<string> { "AssgndOCbx", "MtrUntCmb", "MaxValTbx" };
                var itemFields =
                    new List<string> { "RscCodeTbx", "ItmCodeTbx", "EquipNoTbx", "FixANoTbx" };
                var equipmentFreezableFields = new List<string>();
                var itemFreezableFields = new List<string>();

                // True when the form is adding, when udo is null, or when
                // IsMaintainableItemAlreadyAssigned returns false for the item's code.
                udoIsAssigned = isNew || udo == null || !MaintainableItemTools.IsMaintainableItemAlreadyAssigned(udo.Code);

                if (udoIsAssigned)
                    equipmentFreezableFields.Add("AssgndOCbx");

                // The item-related flags are only computed when assigned objects is Yes. Otherwise
                // they stay false, and the item freezable list stays empty.
                if (udo != null && udo.U_AssignedObjects == YesNoType.Yes)
                {
                    udoItemIsSet = !string.IsNullOrEmpty(udo.U_ItemCode);

                    udoItemIsResource = udo.U_ItemType == ItemType.Resource;

                    // The parameters-freezed option needs an item code, a resource-type item and a
                    // passing permission check for DORBEFEN_PM_MI_ParFrezd.
                    enableParametersFreezed = udoItemIsSet && udoItemIsResource
                                              &&
                                              FormTools.IsEnabledAccordingPermission(
                                                  "DORBEFEN_PM_MI_ParFrezd");

                    // Meter unit and max value are added to the equipment freezable list only when
                    // parameters are not frozen and the previous condition holds.
                    assignmentCompleted = udo.U_ParametersFreezed == YesNoType.No
                                          && enableParametersFreezed;

                    if (udoIsAssigned)
                    {
                        itemFreezableFields.Add("RscCodeTbx");
                        itemFreezableFields.Add("ItmCodeTbx");
                        itemFreezableFields.Add("FixANoTbx");
                        // EquipNoTbx is added only when an item code is present; the other three
                        // item fields depend only on udoIsAssigned.
                        if (udoItemIsSet)
                            itemFreezableFields.Add("EquipNoTbx");
                    }
                }

                if (assignmentCompleted)
                {
                    equipmentFreezableFields.Add("MtrUntCmb");
                    equipmentFreezableFields.Add("MaxValTbx");
                }

                var generalControls = new List<string>
                {
                    "RevCodeCmb",
                    "ItmTypeCmb",
                    "ParFzdCbx",
                };

                var generalFreezableControls = new List<string>();

                // Uses the non-short-circuit & on two booleans, which gives the same result as &&
                // here.
                if (udoItemIsSet & udoIsAssigned)
                {
                    generalFreezableControls.Add("RevCodeCmb");
                    generalFreezableControls.Add("ItmTypeCmb");
                }

                if (enableParametersFreezed)
                {
                    generalFreezableControls.Add("ParFzdCbx");
                }

                // Each group is passed as its full control list plus the subset collected above,
                // with the same mode arguments for all three groups.
                FormTools.SetControlsAutoManagedAttribute(items, generalControls, generalFreezableControls,
                    BoAutoFormMode.afm_All,
                    BoModeVisualBehavior.mvb_False);

                FormTools.SetControlsAutoManagedAttribute(items, equipmentFields, equipmentFreezableFields,
                    BoAutoFormMode.afm_All,
                    BoModeVisualBehavior.mvb_False);

                FormTools.SetControlsAutoManagedAttribute(items, itemFields, itemFreezableFields,
                    BoAutoFormMode.afm_All,
                    BoModeVisualBehavior.mvb_False);

                // Receives the same item freezable list that was just applied, together with
                // RscCodeTbx, the CFLResources choose-from-list and the U_RscCode alias.
                FormTools.ActivateCflFix(items, itemFreezableFields, "RscCodeTbx",
                    "CFLResources", "U_RscCode");
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(items);
            }
        }


        /// <summary>
        /// Resets every assigned-object field on the item: strings to "", enums to NotSet or None,
        /// and the max value to 0. If udo is null or not a MaintainableItemObject, the "as" cast
        /// yields null and the first assignment throws NullReferenceException.
        /// </summary>
        internal static void ClearAssignedObjectsFields(IMaintainableItem udo)
        {
            (udo as MaintainableItemObject).U_ResourceCode = "";
            (udo as MaintainableItemObject).U_ResourceName = "";
            (udo as MaintainableItemObject).U_ResourceType = ResourceType.NotSet;
            (udo as MaintainableItemObject).U_ItemCode = "";
            (udo as MaintainableItemObject).U_RevisionCode = "";
            (udo as MaintainableItemObject).U_ItemName = "";
            (udo as MaintainableItemObject).U_ItemType = ItemType.None;
            (udo as MaintainableItemObject).U_EquipmentCard = "";
            (udo as MaintainableItemObject).U_FixedAssetNo = "";
            (udo as MaintainableItemObject).U_FixedAssetName = "";
            (udo as MaintainableItemObject).U_MeterUnit = "";
            (udo as MaintainableItemObject).U_MaxValue = 0;
        }

        /// <summary>
        /// Clicks HelperTbx first, ignoring any failure, so that focus sits on that helper while
        /// the Enabled flags change.
        /// </summary>
        private static void SetControlsEnabled(Items items, List<string> allControls, List<string> enabledControls)
        {
            var helper = items.Item("HelperTbx");
            try
            {
                helper.Click();
            }
            catch (Exception)
            {
                //do nothig
            }
            finally
            {
                Memory.ReleaseComObject(helper);
            }

            // Each control is enabled only if its id is in enabledControls. A failure setting
            // Enabled is ignored, but a failure in items.Item happens outside the try block and is
            // not caught.
            foreach (string c in allControls)
            {
                var go = items.Item(c);
                try
                {
                    go.Enabled = enabledControls.Contains(c);
                }
                catch (Exception)
                {
                    //do nothig
                }
                finally
                {
                    Memory.ReleaseComObject(go);
                }
            }

        }

        internal static List<string> GetClassRelatedCategories(string classCode)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OCTG";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_ClassCode", "U_OutOfService");
            var res = new List<string>(1);
            using (var rs = qm.ExecuteSimpleParameters("", classCode, "N"))
            {
                var recordCount = rs.RecordCount;
                if (recordCount == 0)
                    return res;
                for (var i = 0; i < recordCount; i++)
                {
                    res.Add(rs.Fields.Item("Code").Value);
                    rs.MoveNext();
                }
            }
            return res;
        }

        /// <summary>
        /// Sets whether the parameters-freezed, meter unit and max value controls can be edited.
        /// When the item is not an assigned resource with an item code, it also clears the meter
        /// unit and max value on the item and marks its parameters as frozen, so it changes data as
        /// well as the UI.
        /// </summary>
        internal static void SetMeterCharacteristicControls(Form form, IMaintainableItem udo)
        {
            var items = form.Items;
            var mtrUnt = items.Item("MtrUntCmb");
            var matVal = items.Item("MaxValTbx");
            var itmFzd = items.Item("ParFzdCbx");

            var isVisible = udo.U_AssignedObjects == YesNoType.Yes
                            && !string.IsNullOrEmpty(udo.U_ItemCode)
                            && udo.U_ItemType == ItemType.Resource;

            // This happens before parametersLocked is computed, so in this case parametersLocked
            // is always true.
            if (!isVisible)
            {
                udo.U_MeterUnit = "";
                udo.U_MaxValue = 0;
                udo.U_ParametersFreezed = YesNoType.Yes;
            }

            // Worked example: assigned objects Yes, an item code present, type Resource and
            // parameters frozen No give isVisible true and parametersLocked false. Meter unit and
            // max value are then set to mvb_True.
            var parametersLocked = !isVisible ||
                                   udo.U_ParametersFreezed == YesNoType.Yes;

            // The checkbox is editable only if the item qualifies and the permission check passes,
            // regardless of its current frozen value.
            var useTheItemAsAResource = isVisible && FormTools.IsEnabledAccordingPermission(
                "DORBEFEN_PM_MI_ParFrezd");
            try
            {
                itmFzd.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1,
                    useTheItemAsAResource
                        ? BoModeVisualBehavior.mvb_True
                        : BoModeVisualBehavior.mvb_False);
                mtrUnt.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1,
                  parametersLocked ? BoModeVisualBehavior.mvb_False : BoModeVisualBehavior.mvb_True);
                matVal.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1,
                  parametersLocked ? BoModeVisualBehavior.mvb_False : BoModeVisualBehavior.mvb_True);
            }
            finally
            {
                Memory.ReleaseComObject(itmFzd, matVal, mtrUnt, items);
            }
        }

        /// <summary>
        /// Returns the itemCode values from the plant-maintenance equipment-card query; the list is
        /// empty when the query returns no records.
        /// </summary>
        internal static List<string> GetEquipmentCardItems()
        {
            using (var rec = new PlantMaintenanceBaseQueries().GetEquipmentCardItems(""))
            {
                var recordCount = rec.RecordCount;
                if (recordCount == 0)
                    return new List<string>(1);
                var res = new List<string>(1);
                for (var i = 0; i < recordCount; i++)
                {
                    res.Add(rec.Fields.Item("itemCode").Value);
                    rec.MoveNext();
                }
                return res;
            }
        }

        /// <summary>
        /// Builds a &lt;Cell colNum=".." editable=".."/&gt; element. The column number comes from
        /// the per-form cache stored under "curentChecklistColumnIndexes", and the bool is written
        /// as "true" or "false".
        /// </summary>
        private static System.Xml.Linq.XElement GetXmlCell(Form form, string cellName, bool editable)
        {
            var matrixColumnIndexes = FormDataHolder.GetResource(form.UniqueID, "curentChecklistColumnIndexes");

            // On the first call for a form the cache is empty, so it is built from the
            // DORBEFEN_MIT1 matrix and read back.
            if (matrixColumnIndexes == null)
            {
                SetMatrixColumnIndexes(form);
                matrixColumnIndexes = FormDataHolder.GetResource(form.UniqueID, "curentChecklistColumnIndexes");
            }
            return new System.Xml.Linq.XElement("Cell",
                new System.Xml.Linq.XAttribute("colNum", matrixColumnIndexes.Columns[cellName]),
                new System.Xml.Linq.XAttribute("editable", editable)
                );
        }

        /// <summary>
        /// Only runs on a DORBEFEN_MainItem form for a saved item (non-blank Code) that has at
        /// least one effective meter. Any exception is registered through
        /// ExceptionHandler.RegisterError and not rethrown.
        /// </summary>
        internal static void SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(Form form, IMaintainableItem udo)
        {
            try
            {
                if (form.TypeEx == "DORBEFEN_MainItem" &&
                    !string.IsNullOrWhiteSpace(udo.Code) && udo.EffectiveMeters.Count > 0)
                {
                    var items = form.Items;
                    var matrixItem = items.Item("DORBEFEN_MIT1");
                    var matrix = (Matrix)matrixItem.Specific;
                    var matrixCs = matrix.CommonSetting;
                    var xml = new System.Xml.Linq.XElement("CommonSetting");
                    var rows = new System.Xml.Linq.XElement("Rows");
                    xml.Add(rows);
                    try
                    {
                        form.Freeze(true);
                        // Walks the item's effective-meter lines by their 0-based index, using
                        // SetCurrentLine to make each one current before its fields are read.
                        for (var i = 0; i < udo.EffectiveMeters.Count; i++)
                        {
                            udo.EffectiveMeters.SetCurrentLine(i);
                            var physicalMICode = udo.EffectiveMeters.U_PhysicalMICode;
                            var meterType = udo.EffectiveMeters.U_EMType;
                            var isPhysical = !string.IsNullOrEmpty(physicalMICode);
                            // Entry type starts as writable only for physical lines, meaning lines
                            // with a non-empty U_PhysicalMICode. Effective-meter type is writable
                            // only for non-physical lines.
                            var entryTypeIsWriteable = isPhysical;

                            if (entryTypeIsWriteable)
                            {
                                // Reading statuses for the whole item are queried again for each
                                // physical line.
                                var hasExistingReadings = GetReadingsStatuses(udo.Code);
                                // For example, if the statuses contain ("PM1", "T", true), a line
                                // with physical code PM1 and type T becomes read-only. A line with
                                // PM1 and a different type stays writable.
                                entryTypeIsWriteable = !(hasExistingReadings.Count > 0 && hasExistingReadings.Exists(x => x.Item1 == physicalMICode && x.Item2 == meterType && x.Item3));
                            }

                            // Matrix rows are 1-based, so line index 0 maps to rowNum 1.
                            var row = new System.Xml.Linq.XElement("Row", new System.Xml.Linq.XAttribute("rowNum", i + 1));
                            var cells = new System.Xml.Linq.XElement("Cells");

                            var entryTypeCell = GetXmlCell(form, "EntryType", entryTypeIsWriteable);
                            var emTypeCell = GetXmlCell(form, "EmType", !isPhysical);

                            cells.Add(entryTypeCell);
                            cells.Add(emTypeCell);

                            row.Add(cells);

                            rows.Add(row);

                        }

                        // All rows are applied in one UpdateFromXML call after the loop, while the
                        // form is still frozen.
                        matrixCs.UpdateFromXML(xml.ToString());
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(matrixCs, matrix, matrixItem, items);
                    }
                }

            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Builds ColumnIndexes from the DORBEFEN_MIT1 matrix object and stores it under the same
        /// FormDataHolder key that GetXmlCell reads.
        /// </summary>
        private static void SetMatrixColumnIndexes(Form form)
        {
            var items = form.Items;
            var matrixItem = items.Item("DORBEFEN_MIT1");
            var matrix = matrixItem.Specific;
            try
            {
                var matrixColumnIndexes = new ColumnIndexes(matrix);
                FormDataHolder.SetResource(form.UniqueID, "curentChecklistColumnIndexes", matrixColumnIndexes);
            }
            finally
            {
                Memory.ReleaseComObject(matrix, matrixItem, items);
            }
        }

        /// <summary>
        /// Returns one tuple per query row: physical meter code, meter type, and whether the
        /// existing-readings count is above zero. If the query fails, the error is registered and
        /// the rows gathered so far are returned, possibly none.
        /// </summary>
        private static List<Tuple<string, string, bool>> GetReadingsStatuses(string miCode)
        {
            var res = new List<Tuple<string, string, bool>>();
            try
            {
                var qm = new QueryManager();
                // Doubles single quotes so the code can sit inside a SQL string literal. A null
                // miCode becomes null, which string.Format inserts as an empty string.
                qm.CommandText = string.Format(MeterReadingResources.GetExistingPhysicalMeterReadings, miCode?.Replace("'", "''"));
                using (var rec = qm.Execute())
                {
                    var recordCount = rec.RecordCount;
                    for (var i = 0; i < recordCount; i++)
                    {
                        string piCode = rec.Fields.Item("U_PhysicalMICode").Value;
                        string meType = rec.Fields.Item("U_MeterType").Value;
                        int readings = rec.Fields.Item("ExistsingReadings").Value;
                        res.Add(new Tuple<string, string, bool>(piCode, meType, readings > 0));
                        rec.MoveNext();
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            return res;
            
        }

    }
}
