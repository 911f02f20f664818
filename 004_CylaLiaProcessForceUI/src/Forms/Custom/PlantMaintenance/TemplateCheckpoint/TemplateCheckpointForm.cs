/*
 * Sets up the template checkpoint form and keeps its combo boxes and control editability in step
 * with the checkpoint document being edited. InitializeForm maps the document's user fields onto
 * the form, opens the Find tab and loads fixed lists (meter types, units of measure, maintenance
 * order priorities and statuses) into header combos and into columns of the DORBEFEN_TCH1 and
 * DORBEFEN_TCH2 matrices. SetControls takes a checkpoint document and switches ten controls
 * between editable and read-only by checkpoint type and follow-up flag, optionally blanking
 * dependent document fields. For the Percentage and Choice types it also refills the aspect, point
 * type or meter type combos with rows tied to the document's maintainable item code. The list
 * readers run SQL through QueryManager and return code-to-description dictionaries, and COM
 * objects taken from the form are released in finally blocks.
 */
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using System;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using NLog;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint
{
    /// <summary>
    /// The LoadForm attribute ties the form type DORBEFEN_TempCheck to its XML layout and lists the
    /// two licence types the form requires.
    /// </summary>
    [LoadForm("DORBEFEN_TempCheck", "UI/Forms/Custom/PlantMaintenance/TemplateCheckpoint/TemplateCheckpointForm.xml", new[] { "DORBEFEN_TempCheck" }, RequiredLicenceType.DORBEFEN_TemplateProductionFormula_UI_Definition, RequiredLicenceType.ProcessForce)]
    internal class TemplateCheckpointForm : AbstractFormInitializer
    {

        public TemplateCheckpointForm(Application application) : base(application)
        {
        }


        // Freezes the form while it is built, and in finally makes it visible and unfreezes it.
        // Because of this, the form is still shown when any step fails; the error is passed to
        // ExceptionHandler, and the later steps of the try block are skipped.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                // The checkpoint document is created with an empty first argument. Here it is used
                // only to hand InitializeUserFields the object whose user fields are placed on the
                // form.
                ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TemplateCheckpoint);

                UDFInitializator.InitializeUserFields(udo, ref form);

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

        // The COM wrappers are released in the reverse order from how they were taken, after the
        // Select call, whether Select succeeds or throws.
        private void SelectFolder(Form form)
        {
            // zaznaczenie zakładki Find
            Items items = form.Items;
            var item = items.Item("FindTab");
            Folder f = item.Specific as Folder;
            try
            {
                f.Select();
            }
            finally
            {
                Memory.ReleaseComObject(f);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        // Each block takes one combo, sets how it shows its entries, and then releases the combo
        // and its item before the item variable is reused for the next control. The outer Items
        // collection is released only once, in the final finally block.
        private void SetComboBoxes(Form form)
        {

            // ustawienie stylów comboboxów
            Items items = form.Items;
            try
            {
                var item = items.Item("TypeCmb");
                ComboBox cmb = item.Specific;
                try
                {
                    cmb.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(cmb);
                    Memory.ReleaseComObject(item);
                }

                // The meter type combo shows value and description together, so that codes loaded
                // from @DORBEFEN_OEMT stay visible next to their type names.
                item = items.Item("EMTypeCmb");
                cmb = item.Specific;
                ValidValues vv = cmb.ValidValues;
                try
                {
                    cmb.ExpandType = BoExpandType.et_ValueDescription;
                    // Meter types from @DORBEFEN_OEMT are added without clearing first, so this runs
                    // once at setup; FillEmTypeComboBox later replaces them for one maintainable
                    // item.
                    foreach (var data in GetMeterTypes())
                    {
                        vv.Add(data.Key, data.Value);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(vv);
                    Memory.ReleaseComObject(cmb);
                    Memory.ReleaseComObject(item);
                }

                item = items.Item("EntTypeCmb");
                cmb = item.Specific as ComboBox;
                try
                {
                    cmb.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(vv);
                    Memory.ReleaseComObject(cmb);
                    Memory.ReleaseComObject(item);
                }


                // Units of measure come from MaintainableItemForm.GetUnitsOfMeasure. Their keys
                // are converted to strings, because the Add call on ValidValues takes string
                // values.
                item = items.Item("UoMCmb");
                cmb = item.Specific as ComboBox;
                vv = cmb.ValidValues;

                try
                {
                    cmb.ExpandType = BoExpandType.et_DescriptionOnly;
                    foreach(var uom in MaintainableItemForm.GetUnitsOfMeasure())
                    {
                        vv.Add(uom.Key.ToString(), uom.Value);
                    }

                }
                finally
                {
                    Memory.ReleaseComObject(vv);
                    Memory.ReleaseComObject(cmb);
                    Memory.ReleaseComObject(item);
                }

                item = items.Item("FollowFCmb");
                cmb = item.Specific;
                try
                {
                    cmb.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(cmb);
                    Memory.ReleaseComObject(item);
                }

                item = items.Item("MoStsCmb");
                cmb = item.Specific;
                try
                {
                    cmb.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(cmb);
                    Memory.ReleaseComObject(item);
                }

                #region MO Priority combobox
                    // One priority list is fetched and loaded into the header combo MoPrtyCmb and
                    // into the ColMoPrty column of both matrices, so all three offer the same
                    // entries.
                    var moDataPrty = MaintenanceOrderTools.GetMOPriorities();
                    MaintenanceOrderTools.LoadValidValues(items, "MoPrtyCmb", moDataPrty);
                    MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_TCH1", "ColMoPrty", moDataPrty);
                    MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_TCH2", "ColMoPrty", moDataPrty);
                #endregion

                #region MO Status combobox
                    // MoStsCmb was already given the description-only style above; the same status
                    // list then fills it and the ColMoSts column of both matrices.
                    var moDataSts = MaintenanceOrderTools.GetMOStatuses();
                    MaintenanceOrderTools.LoadValidValues(items, "MoStsCmb", moDataSts);
                    MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_TCH1", "ColMoSts", moDataSts);
                    MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_TCH2", "ColMoSts", moDataSts);
                #endregion

                #region Expand type zawsze opis do kolumn

                    // The matrix priority and status columns are set to show descriptions only, in
                    // line with the header combos.
                    MaintenanceOrderTools.SetComboBoxExpandTypeToColumn(form, "DORBEFEN_TCH1", "ColMoPrty", BoExpandType.et_DescriptionOnly);
                    MaintenanceOrderTools.SetComboBoxExpandTypeToColumn(form, "DORBEFEN_TCH2", "ColMoPrty", BoExpandType.et_DescriptionOnly);
                    MaintenanceOrderTools.SetComboBoxExpandTypeToColumn(form, "DORBEFEN_TCH1", "ColMoSts", BoExpandType.et_DescriptionOnly);
                    MaintenanceOrderTools.SetComboBoxExpandTypeToColumn(form, "DORBEFEN_TCH2", "ColMoSts", BoExpandType.et_DescriptionOnly);


                #endregion
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

        // Used when the aspect and point type combos must offer only the entries for one
        // maintainable item. Each helper queries its own list and fetches the Items collection
        // separately.
        internal static void FillAspectPointTypeComboBoxes(Form form, string miCode)
        {
            FillAspectComboBox(form, miCode);
            FillPointTypeComboBox(form, miCode);
        }

        private static void FillAspectComboBox(Form form, string miCode)
        {
            Items items = form.Items;
            var data = GetAspects(miCode);
            try
            {
                LoadValidValues(items, "AspectCmb", data);
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

        private static void FillPointTypeComboBox(Form form, string miCode)
        {
            Items items = form.Items;
            var data = GetPointTypes(miCode);
            try
            {
                LoadValidValues(items, "PointCmb", data);
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

        internal static void FillEmTypeComboBox(Form form, string miCode)
        {
            Items items = form.Items;
            var data = GetEmTypes(miCode);
            try
            {
                LoadValidValues(items, "EMTypeCmb", data);
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

        // Clears the combo by removing the last index until Count reaches 0, then adds each
        // dictionary entry in the order it is enumerated. Any exception while clearing or adding
        // is swallowed, so a failure can leave the combo partly filled. The finally block still
        // sets value-and-description display and releases the COM objects. An empty dictionary
        // leaves the combo empty.
        private static void LoadValidValues(Items items, string comboBoxId, Dictionary<string, string> data)
        {
            var item = items.Item(comboBoxId);
            var cmb = item.Specific as ComboBox;
            var vv = cmb.ValidValues;
            try
            {
                // Removing from the end means the index passed is always Count - 1, which stays
                // valid while the list shrinks; with 3 entries the calls use indexes 2, 1 and 0.
                while (vv.Count > 0)
                    vv.Remove((vv.Count - 1), BoSearchKey.psk_Index);

                foreach (var d in data)
                {
                    vv.Add(d.Key, d.Value);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                cmb.ExpandType = BoExpandType.et_ValueDescription;
                Memory.ReleaseComObject(vv);
                Memory.ReleaseComObject(cmb);
                Memory.ReleaseComObject(item);
            }
        }

        // Returns the description of the selected entry of the given combo. If reading the
        // selection throws, for instance when nothing is selected, the exception is dropped and
        // the empty string is returned. The four COM objects are released together through the
        // array overload.
        public static string GetDescriptionFromCombo(Form form, string comboBoxId)
        {
            string desc = "";
            var items = form.Items;
            var item = items.Item(comboBoxId);
            var cmb = item.Specific as ComboBox;
            var vv = cmb.ValidValues;
            try
            {
                desc = cmb.Selected.Description;
            }
            catch(Exception) 
            {

            }
            finally
            {
                Memory.ReleaseComObject(new object[] { vv, cmb, item, items });
            }

            return desc;
        }

        // The items list holds every control this method governs. After the switch, each one is
        // set editable only if the editable list contains it, and read-only otherwise. With
        // deleteDataFromControls true, the document fields tied to those controls are blanked or
        // reset to defaults, so changing the type does not keep stale values.
        public static void SetControls(Form form, ITemplateCheckpoint udo, bool deleteDataFromControls)
        {
            var items = new List<string>();
            items.Add("EMTypeCmb");
            items.Add("EntTypeCmb");
            items.Add("AspectCmb");
            items.Add("AspDescTbx");
            items.Add("PointCmb");
            items.Add("PntDescTbx");
            items.Add("UoMCmb");
            items.Add("FollowFCmb");
            items.Add("ValTab");
            items.Add("DORBEFEN_TCH2");

            var editable = new List<string>();

            var type = udo.U_Type;

            // The follow-up source combo is refilled for the current type on every call, before
            // the switch and whatever case matches; it is made editable only later, when
            // U_FollowUp is Yes.
            MaintenanceOrderTools.FillComboBoxFollowUpFrom(form, "FollowFCmb", type);

            // A type that no case matches leaves the editable list empty, so all ten controls turn
            // read-only, apart from FollowFCmb when follow-up is Yes.
            switch (type)
            {
                case CheckpointType.Quantative:
                case CheckpointType.Numeric:
                case CheckpointType.Counter:
                    editable.Add("EMTypeCmb");
                    editable.Add("EntTypeCmb");
                    editable.Add("AspectCmb");
                    editable.Add("AspDescTbx");
                    editable.Add("PointCmb");
                    editable.Add("PntDescTbx");
                    editable.Add("UoMCmb");
                    editable.Add("ValTab");
                    editable.Add("DORBEFEN_TCH2");

                    if (deleteDataFromControls)
                    {
                        udo.U_MeterType = "";
                        udo.DS_EntryType = EntryType.EnterManually;
                        udo.U_Aspect = "";
                        udo.U_PointType = "";
                        udo.U_UoM = "";
                        udo.DS_MeterUnit = "";
                        udo.U_SourceFollowUp = FollowUpSource.User;
                    }

                    break;
                // Qualitative keeps unit of measure, values tab and the DORBEFEN_TCH2 matrix
                // read-only, yet still clears U_UoM and DS_MeterUnit when asked.
                case CheckpointType.Qualitative:
                    editable.Add("EMTypeCmb");
                    editable.Add("EntTypeCmb");
                    editable.Add("AspectCmb");
                    editable.Add("AspDescTbx");
                    editable.Add("PointCmb");
                    editable.Add("PntDescTbx");

                    if (deleteDataFromControls)
                    {
                        udo.U_MeterType = "";
                        udo.DS_EntryType = EntryType.EnterManually;
                        udo.U_Aspect = "";
                        udo.U_PointType = "";
                        udo.U_UoM = "";
                        udo.DS_MeterUnit = "";
                        udo.U_SourceFollowUp = FollowUpSource.User;
                    }
                    break;
                // For Percentage, the aspect and point type combos are filled from the
                // maintainable item but stay read-only, and U_Aspect and U_PointType are kept.
                // Traced with follow-up Yes, only EMTypeCmb, EntTypeCmb, UoMCmb and FollowFCmb end
                // up editable, and the other six of the ten are read-only.
                case CheckpointType.Percentage:
                    
                    
                    FillAspectPointTypeComboBoxes(form, udo.U_MICode);

                    editable.Add("EMTypeCmb");
                    editable.Add("EntTypeCmb");
                    editable.Add("UoMCmb");

                    if (deleteDataFromControls)
                    {
                        udo.U_MeterType = "";
                        udo.DS_EntryType = EntryType.EnterManually;
                        udo.U_UoM = "";
                        udo.DS_MeterUnit = "";
                        udo.U_SourceFollowUp = FollowUpSource.User;
                    }
                    break;
                // For Choice, the meter type combo is refilled with the maintainable item's own
                // meter types but stays read-only, and U_MeterType is the one field not cleared,
                // unlike the other cases.
                case CheckpointType.Choice:
                    
                    
                    FillEmTypeComboBox(form, udo.U_MICode);
                    editable.Add("EntTypeCmb");
                    editable.Add("AspectCmb");
                    editable.Add("AspDescTbx");
                    editable.Add("PointCmb");
                    editable.Add("PntDescTbx");
                    editable.Add("UoMCmb");

                    if (deleteDataFromControls)
                    {
                        udo.DS_EntryType = EntryType.EnterManually;
                        udo.U_Aspect = "";
                        udo.U_PointType = "";
                        udo.U_UoM = "";
                        udo.DS_MeterUnit = "";
                        udo.U_SourceFollowUp = FollowUpSource.User;
                    }
                    break;
            }

            // Follow-up Yes makes FollowFCmb editable and, when clearing, resets the source to
            // User. That reset is already done in each matched case, so it only adds something for
            // a type that no case matches.
            if (udo.U_FollowUp == YesNoType.Yes)
            {
                editable.Add("FollowFCmb");
                if (deleteDataFromControls)
                {
                    udo.U_SourceFollowUp = FollowUpSource.User;
                }
            }

            // The form is frozen while the attributes change, and it is unfrozen in finally even
            // if looking up an item throws.
            form.Freeze(true);
            var formItems = form.Items;
            try
            {
                foreach (var item in items)
                {
                    var edit = editable.Contains(item) ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False;
                    var iii = formItems.Item(item);
                    try
                    {
                        
                        // The mode argument -1 applies the editable rule in every form mode. It
                        // does not apply to only one mode such as Add or OK.
                        iii.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, edit);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(iii);
                    }

                }
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(formItems);
            }
        }

        // Reads every row of @DORBEFEN_OEMT as Code to U_TypeName. An empty table gives an empty
        // dictionary, and a Code that appears twice would make Dictionary.Add throw.
        private Dictionary<string, string> GetMeterTypes()
        {
            var data = new Dictionary<string, string>(1);
            #region Query
            QueryManager manager = new QueryManager();

            manager.SimpleTableName = "@DORBEFEN_OEMT";
            manager.SetSimpleResultFields("Code", "U_TypeName");

            using (var recordSet = manager.ExecuteSimpleParameters(""))
            {
                var recordCount = recordSet.RecordCount;
                if (recordCount == 0)
                    return data;

                // The loop runs exactly RecordCount times and calls MoveNext after each row, so
                // every record is read once, in the order the query returns them.
                for (int i = 0; i < recordCount; i++)
                {

                    data.Add(recordSet.Fields.Item("Code").Value, recordSet.Fields.Item("U_TypeName").Value);
                    recordSet.MoveNext();
                }
            }
            #endregion
            return data;
        }

        // Reads finding codes and descriptions from @DORBEFEN_OFND in the same way as GetMeterTypes.
        private Dictionary<string, string> GetFindings()
        {
            var data = new Dictionary<string, string>(1);
            #region Query
            QueryManager manager = new QueryManager();

            manager.SimpleTableName = "@DORBEFEN_OFND";
            manager.SetSimpleResultFields("Code", "U_Description");

            using (var recordSet = manager.ExecuteSimpleParameters(""))
            {
                var recordCount = recordSet.RecordCount;
                if (recordCount == 0)
                    return data;

                for (int i = 0; i < recordCount; i++)
                {

                    data.Add(recordSet.Fields.Item("Code").Value, recordSet.Fields.Item("U_Description").Value);
                    recordSet.MoveNext();
                }
            }
            #endregion
            return data;
        }

        // Single quotes in miCode are doubled before it is formatted into the query text, and a
        // null miCode is formatted as an empty string. The result maps U_PointType to
        // U_PointTypeDescription; no rows gives an empty dictionary, and a repeated point type
        // would make Add throw.
        internal static Dictionary<string, string> GetPointTypes(string miCode)
        {
            var data = new Dictionary<string, string>(1);

            var queryManager = new QueryManager();

            var commandText = string.Format(MaintainableItemQueries.GetMIPointTypesFromAspectPoints, miCode?.Replace("'", "''"));
            queryManager.CommandText = commandText;

            var resultSet = queryManager.Execute();

            using (resultSet)
            {
                var recordCount = resultSet.RecordCount;
                if (recordCount == 0)
                    return data;

                for (int i = 0; i < recordCount; i++)
                {

                    data.Add(resultSet.Fields.Item("U_PointType").Value, resultSet.Fields.Item("U_PointTypeDescription").Value);
                    resultSet.MoveNext();
                }
            }

            return data;
        }

        // Built like GetPointTypes, but with the aspect query. It maps U_Aspect to
        // U_AspectDescription for the given maintainable item code.
        internal static Dictionary<string, string> GetAspects(string miCode)
        {
            var data = new Dictionary<string, string>(1);

            var queryManager = new QueryManager();

            var commandText = string.Format(MaintainableItemQueries.GetMIAspectsFromAspectPoints, miCode?.Replace("'", "''"));
            queryManager.CommandText = commandText;

            var resultSet = queryManager.Execute();

            using (resultSet)
            {
                var recordCount = resultSet.RecordCount;
                if (recordCount == 0)
                    return data;

                for (int i = 0; i < recordCount; i++)
                {

                    data.Add(resultSet.Fields.Item("U_Aspect").Value, resultSet.Fields.Item("U_AspectDescription").Value);
                    resultSet.MoveNext();
                }
            }

            return data;
        }

        // Built like GetPointTypes, but with the query for the item's current meter types. It maps
        // U_EMType to U_TypeName, and FillEmTypeComboBox uses it to replace the list loaded at
        // setup.
        internal static Dictionary<string, string> GetEmTypes(string miCode)
        {
            var data = new Dictionary<string, string>(1);

            var queryManager = new QueryManager();

            var commandText = string.Format(MaintainableItemQueries.GetCurrentMIEmTypes, miCode?.Replace("'", "''"));
            queryManager.CommandText = commandText;

            var resultSet = queryManager.Execute();

            using (resultSet)
            {
                var recordCount = resultSet.RecordCount;
                if (recordCount == 0)
                    return data;

                for (int i = 0; i < recordCount; i++)
                {

                    data.Add(resultSet.Fields.Item("U_EMType").Value, resultSet.Fields.Item("U_TypeName").Value);
                    resultSet.MoveNext();
                }
            }

            return data;
        }

        internal class Controls
        {
            internal class Header
            {
            }

            internal class Findings
            {
                internal class Columns
                {
                    
                }
            }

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
            internal class UserDataSources
            {
                internal class Header
                {
                }

                internal class Findings
                {
                }
            }
        }

        internal class ChooseFromLists
        {
            internal class Header
            {
            }

            internal class Findings
            {
            }

            internal class Values
            {
            }
        }

        internal class ContextMenu
        {
        }
    }
}
