/*
 * Sets up the template checkpoint form and keeps its header combo boxes and their editable state
 * in step with the checkpoint type. InitializeForm runs when the form loads. It freezes the form,
 * maps user fields, selects the find tab and prepares the combo boxes, which are filled from meter
 * type, unit of measure and priority lookups. The static helpers can be called from other code:
 * SetControls picks the locked header controls for the UDO's checkpoint type, can blank the UDO
 * fields that no longer apply, and refills the aspect, point or meter type lists for the UDO's MI
 * code. COM objects read from the form are released in finally blocks.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint
{
    /// <summary>
    /// Loads the form layout from the XML file for the DORBEFEN_TempCheck object. The form opens only
    /// when both the Plant Maintenance and ProcessForce licences are present.
    /// </summary>
    [LoadForm("UI/Forms/Custom/PlantMaintenance/TemplateCheckpoint/TemplateCheckpointForm.xml", new[] {"DORBEFEN_TempCheck"}, RequiredLicenceType.PLANTMAINTENANCE, RequiredLicenceType.PROCESSFORCE)]
    internal class TemplateCheckpointForm : AbstractFormInitializer

    {
        public TemplateCheckpointForm(Application application) : base(application)
        {
        }

        // Everything runs inside a freeze, so the layout is changed without repainting. The
        // finally block makes the form visible and unfreezes it even when a step throws. An error
        // is registered and shown rather than rethrown, so steps after the failing one are
        // skipped.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // A new template checkpoint document is created and passed with the form reference
                // to InitializeUserFields, which works on the form's user fields.
                UDFInitializator.InitializeUserFields((ITemplateCheckpoint) UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint), ref form);

                SelectFolder(form);

                SetComboBoxes(form);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // The folder and its item are obtained through the form's Items collection. All three COM
        // wrappers are released once the tab is selected, whether or not Select succeeds.
        private void SelectFolder(Form form)
        {
            Items items = form.Items;
            Item folderItem = items.Item(Controls.Header.FolderFindTabId);
            var folder = folderItem.Specific as Folder;

            try
            {
                folder.Select();
            }
            finally
            {
                Memory.ReleaseComObject(folder);
                Memory.ReleaseComObject(folderItem);
                Memory.ReleaseComObject(items);
            }
        }

        // Each combo box follows the same pattern: fetch the item, take its Specific control, set
        // ExpandType, add values if the list is filled here, then release the COM objects in an
        // inner finally. The Items collection is shared by all six blocks and released only in the
        // outer finally. The type, entry type and both meter exceeded combo boxes show
        // descriptions only. The meter type combo box shows value and description.
        private void SetComboBoxes(Form form)
        {
            Items items = form.Items;
            try
            {
                Item comboBoxItem = items.Item(Controls.Header.CheckpointTypeCmbId);
                ComboBox comboBox = comboBoxItem.Specific;
                try
                {
                    comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(comboBox);
                    Memory.ReleaseComObject(comboBoxItem);
                }
                

                // This fills the meter type list with every row of the meter type table.
                // FillEmTypeComboBox later clears this list and replaces it with the types for one
                // MI code.
                comboBoxItem = items.Item(Controls.Header.EMTypeCmbId);
                comboBox = comboBoxItem.Specific;
                ValidValues validValues = comboBox.ValidValues;
                try
                {
                    comboBox.ExpandType = BoExpandType.et_ValueDescription;
                    foreach (var emType in GetMeterTypes())
                    {
                        validValues.Add(emType.Key, emType.Value);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(comboBox);
                    Memory.ReleaseComObject(comboBoxItem);
                }
                
                comboBoxItem = items.Item(Controls.Header.EmEntryTypeCmbId);
                comboBox = comboBoxItem.Specific as ComboBox;
                validValues = comboBox.ValidValues;
                try
                {
                    comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(comboBox);
                    Memory.ReleaseComObject(comboBoxItem);
                }
                
                comboBoxItem = items.Item(Controls.Header.UoMComboId);
                comboBox = comboBoxItem.Specific as ComboBox;
                validValues = comboBox.ValidValues;
                try
                {
                    comboBox.ExpandType = BoExpandType.et_DescriptionOnly;

                    // Unit of measure keys are turned into strings, because ValidValues.Add takes
                    // string values.
                    foreach (var unit in MaintainableItemForm.GetUnitsOfMeasure())
                        validValues.Add(unit.Key.ToString(), unit.Value);
                }
                finally
                {
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(comboBox);
                    Memory.ReleaseComObject(comboBoxItem);
                }
                
                comboBoxItem = items.Item(Controls.Header.MeterExceedStsCmbId);
                comboBox = comboBoxItem.Specific;
                try
                {
                    comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(comboBox);
                    Memory.ReleaseComObject(comboBoxItem);
                }
                
                comboBoxItem = items.Item(Controls.Header.MeterExceedPriorityCmbId);
                comboBox = comboBoxItem.Specific;
                validValues = comboBox.ValidValues;
                try
                {
                    comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                    foreach (var priority in GetPriorities())
                    {
                        validValues.Add(priority.Key, priority.Value);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(comboBox);
                    Memory.ReleaseComObject(comboBoxItem);
                }
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

        // Both aspect and point lists are rebuilt for the same MI code. SetControls calls this for
        // the Points checkpoint type.
        internal static void FillAspectPointTypeComboBoxes(Form form, string miCode)
        {
            FillAspectComboBox(form, miCode);
            FillPointTypeComboBox(form, miCode);
        }

        // The aspects are queried before the try block. A query or duplicate key exception
        // therefore reaches the caller, while errors inside LoadValidValues are shown and
        // swallowed there.
        private static void FillAspectComboBox(Form form, string miCode)
        {
            Items items = form.Items;
            var aspects = GetAspects(miCode);
            try
            {
                LoadValidValues(items, Controls.Header.AspectCmbId, aspects);
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

        private static void FillPointTypeComboBox(Form form, string miCode)
        {
            Items items = form.Items;
            var pointTypes = GetPointTypes(miCode);
            try
            {
                LoadValidValues(items, Controls.Header.PointCmbId, pointTypes);
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

        // Replaces the meter type list, which InitializeForm filled with all types, with only the
        // types that GetEmTypes returns for this MI code. An empty result leaves the combo box
        // with no values.
        internal static void FillEmTypeComboBox(Form form, string miCode)
        {
            Items items = form.Items;
            var emTypes = GetEmTypes(miCode);
            try
            {
                LoadValidValues(items, Controls.Header.EMTypeCmbId, emTypes);
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

        // Replaces the whole value list of the named combo box with the dictionary, in the
        // dictionary's enumeration order. A failure while removing or adding is registered and
        // displayed, not rethrown, so the list may be left partly filled. ExpandType is set to
        // value and description in the finally block, so it applies even after such a failure.
        private static void LoadValidValues(Items items, string comboBoxId, Dictionary<string, string> data)
        {
            Item comboBoxItem = items.Item(comboBoxId);
            ComboBox comboBox = comboBoxItem.Specific as ComboBox;
            ValidValues validValues = comboBox.ValidValues;
            try
            {
                // Values are removed from the last index down until none remain. For example, with
                // three values the loop removes index 2, then 1, then 0. Removing from the end
                // keeps the remaining indexes valid.
                while (validValues.Count > 0)
                    validValues.Remove(validValues.Count - 1, BoSearchKey.psk_Index);

                foreach (var entry in data)
                    validValues.Add(entry.Key, entry.Value);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                comboBox.ExpandType = BoExpandType.et_ValueDescription;
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(comboBox);
                Memory.ReleaseComObject(comboBoxItem);
            }
        }

        // Returns the description of the selected value, or the empty string when reading the
        // selection throws. The exception is dropped without being reported. The ValidValues
        // object is only fetched so that it can be released along with the other wrappers.
        public static string GetDescriptionFromCombo(Form form, string comboBoxId)
        {
            string comboDescription = "";
            Items items = form.Items;
            Item comboBoxItem = items.Item(comboBoxId);
            ComboBox comboBox = comboBoxItem.Specific as ComboBox;
            ValidValues validValues = comboBox.ValidValues;
            try
            {
                comboDescription = comboBox.Selected.Description;
            }
            catch (Exception e)
            {
                // ignored
            }
            finally
            {
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(comboBox);
                Memory.ReleaseComObject(comboBoxItem);
                Memory.ReleaseComObject(items);
            }

            return comboDescription;
        }

        // The seven controls in controlsToDisable are the only ones whose editability this method
        // sets. Each one that also appears in controlsToLock becomes non-editable, and each one
        // that does not becomes editable. A checkpoint type with no case below leaves
        // controlsToLock empty, so all seven controls become editable. When deleteDataFromControls
        // is true, the UDO fields belonging to the locked controls are blanked and the entry type
        // is reset to Reading.
        public static void SetControls(Form form, ITemplateCheckpoint udo, bool deleteDataFromControls)
        {
            var controlsToDisable = new List<string>();
            {
                controlsToDisable.Add(Controls.Header.EMTypeCmbId);
                controlsToDisable.Add(Controls.Header.EmEntryTypeCmbId);
                controlsToDisable.Add(Controls.Header.AspectCmbId);
                controlsToDisable.Add(Controls.Header.AspectDescTxtId);
                controlsToDisable.Add(Controls.Header.PointCmbId);
                controlsToDisable.Add(Controls.Header.PntDescTxtId);
                controlsToDisable.Add(Controls.Header.UoMComboId);
            }
            var controlsToLock = new List<string>();
            CheckpointType type = udo.U_Type;
            switch (type)
            {
                // Instruction, Tooling and Quantity checkpoints use none of the meter, aspect,
                // point or unit fields, so all seven controls are locked.
                case CheckpointType.Instruction:
                case CheckpointType.Tooling:
                case CheckpointType.Quantity:
                {
                    {
                        controlsToLock.Add(Controls.Header.EMTypeCmbId);
                        controlsToLock.Add(Controls.Header.EmEntryTypeCmbId);
                        controlsToLock.Add(Controls.Header.AspectCmbId);
                        controlsToLock.Add(Controls.Header.AspectDescTxtId);
                        controlsToLock.Add(Controls.Header.PointCmbId);
                        controlsToLock.Add(Controls.Header.PntDescTxtId);
                        controlsToLock.Add(Controls.Header.UoMComboId);
                    }

                    if (deleteDataFromControls)
                    {
                        udo.U_MeterType = "";
                        udo.DS_EntryType = EntryType.Reading;
                        udo.U_Aspect = "";
                        udo.U_PointType = "";
                        udo.U_UoM = "";
                        udo.DS_MeterUnit = "";
                    }

                    break;
                }

                // Metering locks the same controls as the case above, except the unit of measure
                // combo box, which stays editable.
                case CheckpointType.Metering:
                {
                    {
                        controlsToLock.Add(Controls.Header.EMTypeCmbId);
                        controlsToLock.Add(Controls.Header.EmEntryTypeCmbId);
                        controlsToLock.Add(Controls.Header.AspectCmbId);
                        controlsToLock.Add(Controls.Header.AspectDescTxtId);
                        controlsToLock.Add(Controls.Header.PointCmbId);
                        controlsToLock.Add(Controls.Header.PntDescTxtId);
                    }
                    if (deleteDataFromControls)
                    {
                        udo.U_MeterType = "";
                        udo.DS_EntryType = EntryType.Reading;
                        udo.U_Aspect = "";
                        udo.U_PointType = "";
                        udo.U_UoM = "";
                        udo.DS_MeterUnit = "";
                    }

                    break;
                }

                // The aspect and point lists are refilled from the UDO's MI code before anything
                // is locked. Aspect, point and their description boxes stay editable, and only the
                // meter and unit controls are locked and cleared.
                case CheckpointType.Points:
                {
                    FillAspectPointTypeComboBoxes(form, udo.U_MICode);
                    {
                        controlsToLock.Add(Controls.Header.EMTypeCmbId);
                        controlsToLock.Add(Controls.Header.EmEntryTypeCmbId);
                        controlsToLock.Add(Controls.Header.UoMComboId);
                    }

                    if (deleteDataFromControls)
                    {
                        udo.U_MeterType = "";
                        udo.DS_EntryType = EntryType.Reading;
                        udo.U_UoM = "";
                        udo.DS_MeterUnit = "";
                    }

                    break;
                }

                // The meter type list is narrowed to the UDO's MI code. Meter type is the only one
                // of the seven controls left editable.
                case CheckpointType.EquipmentMeter:
                {
                    FillEmTypeComboBox(form, udo.U_MICode);
                    {
                        controlsToLock.Add(Controls.Header.EmEntryTypeCmbId);
                        controlsToLock.Add(Controls.Header.AspectCmbId);
                        controlsToLock.Add(Controls.Header.AspectDescTxtId);
                        controlsToLock.Add(Controls.Header.PointCmbId);
                        controlsToLock.Add(Controls.Header.PntDescTxtId);
                        controlsToLock.Add(Controls.Header.UoMComboId);
                    }

                    if (deleteDataFromControls)
                    {
                        udo.DS_EntryType = EntryType.Reading;
                        udo.U_Aspect = "";
                        udo.U_PointType = "";
                        udo.U_UoM = "";
                        udo.DS_MeterUnit = "";
                    }

                    break;
                }
            }

            // The UDO fields and combo box values have already changed before the freeze. The
            // freeze only wraps the attribute changes and is lifted in the finally block.
            form.Freeze(true);

            Items items = form.Items;

            try
            {
                foreach (string itemId in controlsToDisable)
                {
                    //Enabled or not?
                    BoModeVisualBehavior mode = controlsToLock.Contains(itemId)
                        ? BoModeVisualBehavior.mvb_False
                        : BoModeVisualBehavior.mvb_True;
                    Item item = items.Item(itemId);
                    try
                    {
                        // Passing -1 as the form mode applies the editable setting in every form
                        // mode, not only the current one.
                        item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, mode);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item);
                    }
                }
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(items);
            }
        }

        // Reads the Code and U_TypeName columns of every row in @DORBEFEN_OEMT. Code becomes the key,
        // so a Code that appears twice would make Dictionary.Add throw.
        private Dictionary<string, string> GetMeterTypes()
        {
            // This loop pattern repeats in each lookup method below: an empty result returns an
            // empty dictionary. Otherwise RecordCount rows are read in order, with MoveNext after
            // each one. The capacity of 1 is only a starting size, and the dictionary grows as
            // rows are added.
            var records = new Dictionary<string, string>(1);
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OEMT";
            qm.SetSimpleResultFields("Code", "U_TypeName");
            using (CTRecordset rs = qm.ExecuteSimpleParameters(""))
            {
                int cnt = rs.RecordCount;
                if (cnt == 0)
                {
                    return records;
                }

                for (int i = 0; i < cnt; i++)
                {
                    records.Add(rs.Fields.Item("Code").Value, rs.Fields.Item("U_TypeName").Value);
                    rs.MoveNext();
                }
            }

            return records;
        }

        // Maps Code to U_Description for every row of @DORBEFEN_OFND, using the same empty-result
        // and duplicate-key rules as the other lookups.
        private Dictionary<string, string> GetFindings()
        {
            var records = new Dictionary<string, string>(1);
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OFND";
            qm.SetSimpleResultFields("Code", "U_Description");
            using (CTRecordset rs = qm.ExecuteSimpleParameters(""))
            {
                int cnt = rs.RecordCount;
                if (cnt == 0)
                {
                    return records;
                }

                for (int i = 0; i < cnt; i++)
                {
                    records.Add(rs.Fields.Item("Code").Value, rs.Fields.Item("U_Description").Value);
                    rs.MoveNext();
                }
            }

            return records;
        }

        // Returns priority codes mapped to their descriptions from @DORBEFEN_OPRI. This fills the
        // priority combo box used when the meter is exceeded.
        private Dictionary<string, string> GetPriorities()
        {
            // A Code repeated in the table makes Dictionary.Add throw, which ends InitializeForm's
            // combo box setup through its catch.
            var records = new Dictionary<string, string>(1);
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OPRI";
            qm.SetSimpleResultFields("Code", "U_Description");
            using (CTRecordset rs = qm.ExecuteSimpleParameters(""))
            {
                int cnt = rs.RecordCount;
                if (cnt == 0)
                {
                    return records;
                }

                for (int i = 0; i < cnt; i++)
                {
                    records.Add(rs.Fields.Item("Code").Value, rs.Fields.Item("U_Description").Value);
                    rs.MoveNext();
                }
            }

            return records;
        }

        // Each single quote in miCode is doubled before being formatted into the query text. For
        // example, A'1 becomes A''1. A null miCode stays null, and string.Format then inserts an
        // empty string. Rows map U_PointType to U_PointTypeDescription, and a repeated point type
        // makes Dictionary.Add throw.
        internal static Dictionary<string, string> GetPointTypes(string miCode)
        {
            var records = new Dictionary<string, string>(1);
            QueryManager qm = new QueryManager();
            qm.CommandText = string.Format(MaintainableItemQueries.GetMIPointTypesFromAspectPoints, miCode?.Replace("'", "''"));
            using (CTRecordset rs = qm.Execute(""))
            {
                int cnt = rs.RecordCount;
                if (cnt == 0)
                {
                    return records;
                }

                for (int i = 0; i < cnt; i++)
                {
                    records.Add(rs.Fields.Item("U_PointType").Value, rs.Fields.Item("U_PointTypeDescription").Value);
                    rs.MoveNext();
                }
            }

            return records;
        }

        // Works like GetPointTypes, using the aspect query and mapping U_Aspect to
        // U_AspectDescription.
        internal static Dictionary<string, string> GetAspects(string miCode)
        {
            var records = new Dictionary<string, string>(1);
            QueryManager qm = new QueryManager();
            qm.CommandText = string.Format(MaintainableItemQueries.GetMIAspectsFromAspectPoints, miCode?.Replace("'", "''"));
            using (CTRecordset rs = qm.Execute(""))
            {
                int cnt = rs.RecordCount;
                if (cnt == 0)
                {
                    return records;
                }

                for (int i = 0; i < cnt; i++)
                {
                    records.Add(rs.Fields.Item("U_Aspect").Value, rs.Fields.Item("U_AspectDescription").Value);
                    rs.MoveNext();
                }
            }

            return records;
        }

        // Works like GetPointTypes, using the current meter type query for the MI code and mapping
        // U_EMType to U_TypeName. FillEmTypeComboBox uses the result to replace the full list set
        // at form load.
        internal static Dictionary<string, string> GetEmTypes(string miCode)
        {
            var records = new Dictionary<string, string>(1);
            QueryManager qm = new QueryManager();
            qm.CommandText = string.Format(MaintainableItemQueries.GetCurrentMIEmTypes, miCode?.Replace("'", "''"));
            using (CTRecordset rs = qm.Execute(""))
            {
                int cnt = rs.RecordCount;
                if (cnt == 0)
                {
                    return records;
                }

                for (int i = 0; i < cnt; i++)
                {
                    records.Add(rs.Fields.Item("U_EMType").Value, rs.Fields.Item("U_TypeName").Value);
                    rs.MoveNext();
                }
            }

            return records;
        }

        #region Nested Types

        // Groups item IDs for the form's controls. Each ID must match an item ID in the XML
        // layout, or items.Item fails at runtime.
        internal class Controls
        {
            #region Nested Types

            /// <summary>
            /// SetComboBoxes, SetControls and the fill helpers look up header controls through
            /// these constants. The same IDs appear in both of SetControls' lists, and it compares
            /// them by string equality.
            /// </summary>
            internal class Header
            {
                internal const string FolderFindTabId = "FindTab";
                internal const string CheckpointTypeCmbId = "TypeCmb";
                internal const string EMTypeCmbId = "EMTypeCmb";
                internal const string EmEntryTypeCmbId = "EntTypeCmb";
                internal const string UoMComboId = "UoMCmb";
                internal const string MeterExceedStsCmbId = "MoStsCmb";
                internal const string MeterExceedPriorityCmbId = "MoPrtyCmb";
                internal const string AspectCmbId = "AspectCmb";
                internal const string AspectDescTxtId = "AspDescTbx";
                internal const string PointCmbId = "PointCmb";
                internal const string PntDescTxtId = "PntDescTbx";
            }

            internal class Findings
            {
                #region Nested Types

                internal class Columns
                {
                }

                #endregion
            }

            #endregion

            internal class Values
            {
                internal class Columns
                {
                }
            }

            internal class Remarks
            {
            }
        }

        internal class DataSources
        {
            #region Nested Types

            internal class UserDataSources
            {
                #region Nested Types

                internal class Header
                {
                }

                internal class Findings
                {
                }

                #endregion
            }

            #endregion
        }

        internal class ChooseFromLists
        {
            #region Nested Types

            internal class Header
            {
            }

            internal class Findings
            {
            }

            #endregion

            internal class Values
            {
            }
        }

        internal class ContextMenu
        {
        }

        #endregion
    }
}
