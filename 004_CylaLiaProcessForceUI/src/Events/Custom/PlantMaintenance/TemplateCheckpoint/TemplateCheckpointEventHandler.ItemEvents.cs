/*
 * Handles item and menu events for forms of type "DORBEFEN_TempCheck", the form that edits a
 * template checkpoint and its list of findings. Most handlers follow one round trip: create an
 * empty checkpoint document through UdoFactoryClass, fill it from the form with LoadFromForm,
 * change it, write it back with LoadToForm, and move an OK-mode form to Update mode so the edit
 * can be saved. Link presses on header fields and matrix cells open related forms and cancel the
 * default action. Choose-from-list picks and the import button rebuild the findings lines from a
 * database query, keeping selections that still match. SAPbouiCOM objects taken from the event are
 * released in finally blocks.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using SAPbouiCOM;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.Core.UI;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [EnableEvent("DORBEFEN_TempCheck")]
    internal partial class TemplateCheckpointEventHandler : ApplicationItemEvent
    {
        // List of items to validate
        public TemplateCheckpointEventHandler()
        {
            // The entries are the UIDs of five header text boxes and the findings matrix
            // "DORBEFEN_TCH1".
            _validateItems = new List<string>(1);
            _validateItems.Add("CodeTbx");
            _validateItems.Add("MiClassTbx");
            _validateItems.Add("MiCtgTbx");
            _validateItems.Add("MiCodeTbx");
            _validateItems.Add("ChScopeTbx");
            _validateItems.Add("DORBEFEN_TCH1");
        }

        /// <summary>
        /// Skips matrix loads while the "Load" user data source holds a positive count, using up
        /// one unit of the count each time.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource ds = userDataSources.Item("Load");
            try
            {
                // The count is read as a string and converted. If the value is empty or not
                // numeric, Convert throws, the empty catch swallows it, and the load goes ahead.
                int counter = System.Convert.ToInt32(ds.ValueEx);
                // Example: "2" cancels this load and stores "1", the next load is cancelled and
                // "0" is stored, and the third load proceeds unchanged.
                if (counter > 0)
                {
                    SetBubbleEvent(false);
                    ds.ValueEx = (counter - 1).ToString();
                }
            }
            catch { }
            finally
            {
                // Released in the reverse order of acquisition, from the innermost object out to
                // the form.
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Handles the header link arrows. Each branch checks the linked field on the checkpoint
        /// and opens the matching form or master-data record.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "MiClassLnk")
                {
                    try
                    {
                        ITemplateCheckpoint checkpoint = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                        checkpoint.LoadFromForm(form);
                        // An empty class returns before the dispatch. The finally block still
                        // cancels the event, so nothing opens and the default link action does not
                        // run either.
                        if (string.IsNullOrEmpty(checkpoint.U_MIClass))
                            return;
                        FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                    }
                    finally
                    {
                        // Runs on every exit from the try, including the early return and any
                        // exception, so the built-in link behaviour never runs for this arrow.
                        SetBubbleEvent(false);
                    }
                    return;
                }

                if (itemEvent.ItemUID == "MiCtgLnk")
                {
                    try
                    {
                        ITemplateCheckpoint checkpoint = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                        checkpoint.LoadFromForm(form);
                        if (string.IsNullOrEmpty(checkpoint.U_MICategory))
                            return;
                        FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm();
                    }
                    finally
                    {
                        SetBubbleEvent(false);
                    }
                    return;
                }

                if (itemEvent.ItemUID == "MiCodeLnk")
                {
                    try
                    {
                        ITemplateCheckpoint checkpoint = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                        checkpoint.LoadFromForm(form);
                        if (string.IsNullOrEmpty(checkpoint.U_MICode))
                            return;
                        // Unlike the class and category links, the item code is passed to the
                        // opener together with its object type, so that specific record is opened.
                        FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", checkpoint.U_MICode, ObjectTypes.TemplateMaintenaceItem);
                    }
                    finally
                    {
                        SetBubbleEvent(false);
                    }
                    return;
                }

                if (itemEvent.ItemUID == "TempMOLnk")
                {
                    try
                    {
                        ITemplateCheckpoint checkpoint = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                        checkpoint.LoadFromForm(form);
                        if (string.IsNullOrEmpty(checkpoint.U_TemplateMainOrder))
                            return;
                        // Opens the template maintenance order named in the header, using the same
                        // empty-value guard as the other links.
                        FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", checkpoint.U_TemplateMainOrder, ObjectTypes.TemplateMaintenanceOrder);
                    }
                    finally
                    {
                        SetBubbleEvent(false);
                    }
                    return;
                }

                if (itemEvent.ItemUID == "MoPrtyLnk")
                {
                    try
                    {
                        ITemplateCheckpoint checkpoint = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                        checkpoint.LoadFromForm(form);
                        // This link opens the priority form without first checking any checkpoint
                        // field for a value.
                        FormDispatcher.Dispatch("DORBEFEN_Priority").LoadForm();
                    }
                    finally
                    {
                        SetBubbleEvent(false);
                    }
                    return;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Handles buttons after the platform has processed the press. Work happens inside a form
        /// freeze so the matrix is not redrawn for each line change.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "SelectBtn":
                        try
                        {
                            form.Freeze(true);
                            ITemplateCheckpoint checkpoint = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                            checkpoint.LoadFromForm(form);

                            // Toggles the select flag on every line that has a finding code. See
                            // SelectDeselectFindings for how the direction is chosen.
                            SelectDeselectFindings(checkpoint);

                            checkpoint.LoadToForm(form);

                            // Writing data sources does not move the form out of OK mode by
                            // itself. Switching to Update mode lets the user save the changed
                            // selections.
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;

                    case "ImportBtn":
                        try
                        {
                            form.Freeze(true);
                            ITemplateCheckpoint checkpoint = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                            checkpoint.LoadFromForm(form);
                            // Replaces the matrix lines with findings read from the database for
                            // the current class and category, keeping selections that match.
                            bool imported = ImportFindings(checkpoint);
                            checkpoint.LoadToForm(form);


                            // ImportFindings returns true on every path, so the mode change
                            // follows each import.
                            if (imported)
                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Handles link arrows inside the findings matrix. The clicked row selects the findings
        /// line whose value is checked before the related form opens.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "DORBEFEN_TCH1")
                {
                    if (itemEvent.ColUID == "FindCode")
                    {
                        try
                        {
                            ITemplateCheckpoint checkpoint = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                            checkpoint.LoadFromForm(form);
                            checkpoint.Findings.SetCurrentLine(itemEvent.Row - 1);
                            // An empty cell returns early, but the finally still cancels the
                            // event, so the default link action is suppressed either way.
                            if (string.IsNullOrEmpty(checkpoint.Findings.U_FindCode))
                                return;
                            FormDispatcher.Dispatch("DORBEFEN_InsFind").LoadForm();
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                        return;
                    }
                    if (itemEvent.ColUID == "MiClass")
                    {
                        try
                        {
                            ITemplateCheckpoint checkpoint = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                            checkpoint.LoadFromForm(form);
                            checkpoint.Findings.SetCurrentLine(itemEvent.Row - 1);
                            if (string.IsNullOrEmpty(checkpoint.Findings.U_MIClass))
                                return;
                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                        return;
                    }
                    if (itemEvent.ColUID == "MiCtg")
                    {
                        try
                        {
                            ITemplateCheckpoint checkpoint = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                            checkpoint.LoadFromForm(form);
                            checkpoint.Findings.SetCurrentLine(itemEvent.Row - 1);
                            if (string.IsNullOrEmpty(checkpoint.Findings.U_MICategory))
                                return;
                            FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm();
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                        return;
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Narrows choose-from-list queries before they open, based on what the header already
        /// holds. The checkpoint is loaded once and shared by every case.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            try
            {
                ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                udo.LoadFromForm(form);

                switch (cflEvent.ChooseFromListUID)
                {
                    case "CFL_HdrMiCategory":
                        {
                            ChooseFromListCollection chooseFromLists = form.ChooseFromLists;
                            ChooseFromList chooseFromList = chooseFromLists.Item(cflEvent.ChooseFromListUID);
                            try
                            {
                                // The category list is limited by the header class, with "MI"
                                // passed as the second argument to the condition builder.
                                chooseFromList.SetConditions(PlantMaintenanceTools.GetCategoryChooseFromListConditions(udo.U_MIClass, "MI"));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(chooseFromList);
                                Memory.ReleaseComObject(chooseFromLists);
                            }
                            break;
                        }

                    // These two lists are fetched and released with no conditions changed, so they
                    // open with whatever conditions they already carry.
                    case "CFL_FndFindCode":
                    case "CFL_FndMiClass":
                        {
                            ChooseFromListCollection chooseFromLists = form.ChooseFromLists;
                            ChooseFromList chooseFromList = chooseFromLists.Item(cflEvent.ChooseFromListUID);
                            Memory.ReleaseComObject(chooseFromList);
                            Memory.ReleaseComObject(chooseFromLists);
                            break;
                        }

                    case "CFL_HdrMiCode":
                        {
                            ChooseFromListCollection chooseFromLists = form.ChooseFromLists;
                            ChooseFromList chooseFromList = chooseFromLists.Item(cflEvent.ChooseFromListUID);
                            try
                            {
                                // Items are filtered by both header class and category, so
                                // choosing a class or category first narrows the item list.
                                chooseFromList.SetConditions(PlantMaintenanceTools.GetMaintenableItemChooseFromListConditions(udo.U_MIClass, udo.U_MICategory));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(chooseFromList);
                                Memory.ReleaseComObject(chooseFromLists);
                            }
                            break;
                        }
                }
            }
            finally
            {
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Applies the row chosen in a choose-from-list to the checkpoint and refreshes the
        /// dependent fields and findings.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            DataTable dataTable = cflEvent.SelectedObjects;
            try
            {
                // In Find mode the selection is left to the platform and the checkpoint is not
                // modified.
                if (form.Mode == BoFormMode.fm_FIND_MODE)
                    return;

                if (dataTable == null)
                    return;

                DataRows rows = dataTable.Rows;
                try
                {
                    // A cancelled or empty pick returns here. The enclosing finally blocks still
                    // release rows, the data table, the event and the form.
                    if (rows.Count == 0)
                        return;

                    try
                    {
                        form.Freeze(true);

                        ITemplateCheckpoint checkpoint = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                        // Only the first selected row (index 0) is read in every case below, even
                        // if the list allows more than one row.
                        checkpoint.LoadFromForm(form, true);
                        switch (cflEvent.ChooseFromListUID)
                        {
                            case "CFL_HdrMiClass":

                                string classCode = dataTable.GetValue("Code", 0).ToString();
                                // A return inside this switch still passes through the finally
                                // that unfreezes the form.
                                if (string.IsNullOrEmpty(classCode))
                                    return;

                                checkpoint.U_MIClass = classCode;
                                // Category and item code are cleared so values from the previous
                                // class are not kept with the new one.
                                checkpoint.U_MICategory = "";
                                checkpoint.U_MICode = "";
                                checkpoint.UpdateDatasourcesEntryTypeAndUoM();

                                // Rebuilds the findings lines for the new class. Category is now
                                // empty, so the query filters on class alone.
                                ImportFindings(checkpoint);

                                checkpoint.LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;

                            case "CFL_HdrMiCategory":
                                string categoryCode = dataTable.GetValue("Code", 0).ToString();
                                if (string.IsNullOrEmpty(categoryCode))
                                    return;

                                checkpoint.U_MICategory = categoryCode;
                                // Class is taken from the chosen category row, so the header class
                                // always matches the category after this pick.
                                checkpoint.U_MIClass = dataTable.GetValue("U_ClassCode", 0).ToString();

                                // This case does not call UpdateDatasourcesEntryTypeAndUoM, unlike
                                // the class and item-code cases.
                                ImportFindings(checkpoint);

                                checkpoint.LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;

                            case "CFL_HdrMiCode":
                                {
                                    string itemCode = dataTable.GetValue("Code", 0).ToString();
                                    if (string.IsNullOrEmpty(itemCode))
                                        return;

                                    checkpoint.U_MICode = itemCode;
                                    // Name, class and category are all taken from the chosen item
                                    // row. The header therefore follows the item even if a
                                    // different class or category was set before.
                                    checkpoint.U_MIName = dataTable.GetValue("U_Description", 0).ToString();
                                    checkpoint.U_MIClass = dataTable.GetValue("U_MIClass", 0).ToString();
                                    checkpoint.U_MICategory = dataTable.GetValue("U_MICategory", 0).ToString();

                                    checkpoint.UpdateDatasourcesEntryTypeAndUoM();

                                    // Runs after class and category have been overwritten, so the
                                    // imported findings match the chosen item.
                                    ImportFindings(checkpoint);

                                    // What an item defines depends on the checkpoint type. Fields
                                    // tied to the old item are cleared and the combo box lists are
                                    // filled again for the new item code.
                                    switch (checkpoint.U_Type)
                                    {
                                        case CheckpointType.Inspection:
                                            checkpoint.U_Aspect = "";
                                            checkpoint.U_AspectDescription = "";
                                            checkpoint.U_PointType = "";
                                            checkpoint.U_PointTypeDescription = "";
                                            TemplateCheckpointForm.FillAspectPointTypeComboBoxes(form, itemCode);
                                            break;

                                        case CheckpointType.Meter:
                                            checkpoint.U_MeterType = "";
                                            // Meter checkpoints get entry type Reading after a new
                                            // item is picked, while the meter type is left empty
                                            // for the user to choose again.
                                            checkpoint.DS_EntryType = EntryType.Reading;
                                            TemplateCheckpointForm.FillEmTypeComboBox(form, itemCode);
                                            break;
                                    }

                                    checkpoint
                                        .LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            case "CFLTempMainOrders":
                                {
                                    string orderCode = dataTable.GetValue("Code", 0).ToString();
                                    if (string.IsNullOrEmpty(orderCode))
                                        return;

                                    string priority = dataTable.GetValue("U_MOPriority", 0).ToString();
                                    checkpoint.U_TemplateMainOrder = orderCode;

                                    // The priority text from the chosen order row is converted to
                                    // the enum, and the order status is set to Open whatever the
                                    // row holds.
                                    checkpoint.U_MainOrderPriority =
                                        MaintenanceOrderPriorityConverter.Convert(priority);
                                    checkpoint.U_MainOrderStatus = MaintenanceOrderStatus.Open;

                                    checkpoint.LoadToForm(form);

                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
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
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Reacts to combo box changes. The ItemChanged guard skips selections that keep the same
        /// value.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (!itemEvent.ItemChanged)
                    return;

                switch (itemEvent.ItemUID)
                {
                    case "EMTypeCmb":
                        {
                            ITemplateCheckpoint checkpoint = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                            // The combo's new value is already bound to the form, so loading from
                            // the form picks it up before the derived fields are recalculated.
                            checkpoint.LoadFromForm(form, true);
                            checkpoint.UpdateDatasourcesEntryTypeAndUoM();
                            checkpoint.LoadToForm(form);
                        }
                        break;

                    case "AspectCmb":
                        {
                            ITemplateCheckpoint checkpoint = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                            checkpoint.LoadFromForm(form, true);
                            // The combo stores only the code. The description shown for the
                            // selected entry is copied into its own field.
                            checkpoint.U_AspectDescription = TemplateCheckpointForm.GetDescriptionFromCombo(form, "AspectCmb");
                            checkpoint.UpdateDatasourcesEntryTypeAndUoM();
                            checkpoint.LoadToForm(form);
                        }
                        break;

                    case "PointCmb":
                        {
                            ITemplateCheckpoint checkpoint = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                            checkpoint.LoadFromForm(form, true);
                            checkpoint.U_PointTypeDescription = TemplateCheckpointForm.GetDescriptionFromCombo(form, "PointCmb");
                            checkpoint.LoadToForm(form);
                        }
                        break;

                    case "TypeCmb":
                        {
                            ITemplateCheckpoint checkpoint = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                            checkpoint.LoadFromForm(form, true);
                            // A type change switches which header controls apply. SetControls gets
                            // the freshly loaded checkpoint, and the result is then written back.
                            TemplateCheckpointForm.SetControls(form, checkpoint, true);
                            checkpoint.LoadToForm(form);
                        }
                        break;

                    case "UoMCmb":
                        {
                            ITemplateCheckpoint checkpoint = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                            checkpoint.LoadFromForm(form, true);
                            // The unit chosen in the combo is held in the "UoMDs" user data source
                            // rather than the document fields, so it is copied over explicitly.
                            checkpoint.U_UoM = GetUoMFromDatasource(form);
                            checkpoint.LoadToForm(form);
                        }
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Reapplies control states whenever the form mode changes, for example between Find, Add
        /// and OK, based on the loaded checkpoint.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            ITemplateCheckpoint checkpoint = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
            checkpoint.LoadFromForm(form);

            TemplateCheckpointForm.SetControls(form, checkpoint, true);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms whose type matches the EnableEvent attribute are handled
            // here.
            return itemEvent.FormTypeEx == "DORBEFEN_TempCheck";
        }

        public partial class Finding
        {
            /// <summary>
            /// Plain value holder used to compare findings already on the form with those read from
            /// the database.
            /// </summary>
            public Finding(string code, string description,
                string classCode, string categoryCode,
                bool general, bool selected = false)
            {
                Code = code;
                Description = description;
                ClassCode = classCode;
                CategoryCode = categoryCode;
                General = general;
                Selected = selected;
            }

            /// <summary>
            /// Selected is left out of equality, so a line on the form matches its database row
            /// whether or not it is ticked. ImportFindings depends on this to carry the tick over.
            /// </summary>
            public override bool Equals(object obj)
            {
                Finding item = obj as Finding;
                return item != null &&
                       Code == item.Code &&
                       Description == item.Description &&
                       ClassCode == item.ClassCode &&
                       CategoryCode == item.CategoryCode &&
                       General == item.General;
            }

            /// <summary>
            /// Hashes the same five fields that Equals compares, so equal findings always give
            /// equal hash codes.
            /// </summary>
            public override int GetHashCode()
            {
                var hashCode = 1039648646;
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Code);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Description);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ClassCode);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(CategoryCode);
                hashCode = hashCode * -1521134295 + General.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Chooses the toggle direction. The flag is true when at least one line with a code is
        /// still unselected; then every coded line is selected. Once all coded lines are selected,
        /// a press clears them all.
        /// </summary>
        private void SelectDeselectFindings(ITemplateCheckpoint udo)
        {
            // Lines with an empty finding code are ignored here and in SetSelectionState, so a
            // blank line at the end does not affect the toggle.
            bool allAreSelected = udo.Findings.Any(f =>
                !string.IsNullOrEmpty(f.U_FindCode) &&
                f.U_Select == YesNoType.No);

            SetSelectionState(udo, allAreSelected ? YesNoType.Yes : YesNoType.No);
        }

        /// <summary>
        /// Sets the same select value on every findings line that has a code and leaves the other
        /// lines as they are.
        /// </summary>
        private void SetSelectionState(ITemplateCheckpoint udo, YesNoType state)
        {
            foreach (IFindings finding in udo.Findings)
                if (!string.IsNullOrEmpty(finding.U_FindCode))
                    finding.U_Select = state;
        }

        /// <summary>
        /// Replaces all findings lines with the database result for the checkpoint's class and
        /// category. A selection is kept only where an identical finding was already ticked.
        /// </summary>
        private bool ImportFindings(ITemplateCheckpoint udo)
        {
            // A snapshot is taken before the lines are deleted, because the delete loop below
            // removes the data it is compared against.
            List<Finding> currentFindigs =
                udo.Findings.Where(f =>
                        !string.IsNullOrEmpty(f.U_FindCode))
                    .Select(f =>
                        new Finding(
                            f.U_FindCode,
                            f.U_Description,
                            f.U_MIClass,
                            f.U_MICategory,
                            f.U_General == YesNoType.Yes,
                            f.U_Select == YesNoType.Yes))
                    .ToList();
            List<Finding> importedFindings = GetFindigsFromDatabase(udo);
            // Example: the form has A ticked, B unticked and C ticked, and the database returns A
            // and B. A comes back ticked, B unticked, and C is dropped because it is no longer in
            // the result.
            foreach (Finding impFind in importedFindings)
                if (currentFindigs.Any(currFind => currFind.Equals(impFind) && currFind.Selected))
                    impFind.Selected = true;

            // Deletes from the last position down so each index still points to an existing line.
            // Deleting upward would shift the lines being removed.
            for (int i = udo.Findings.Count; i > 0; i--)
                udo.Findings.DelRowAtPos(i - 1);

            foreach (Finding finding in importedFindings)
            {
                // Each finding's fields are written to the line at position Count - 1, and Add is
                // called after the fields are set.
                udo.Findings.SetCurrentLine(udo.Findings.Count - 1);
                udo.Findings.U_FindCode = finding.Code;
                udo.Findings.U_Description = finding.Description;
                udo.Findings.U_MIClass = finding.ClassCode;
                udo.Findings.U_MICategory = finding.CategoryCode;
                udo.Findings.U_General = finding.General ? YesNoType.Yes : YesNoType.No;
                udo.Findings.U_Select = finding.Selected ? YesNoType.Yes : YesNoType.No;
                udo.Findings.Add();
            }

            // An empty database result still reaches this point, leaving the checkpoint with no
            // findings lines.
            return true;
        }

        /// <summary>
        /// Builds and runs the findings query for the checkpoint's class and category, then turns
        /// each record into a Finding with Selected set to false.
        /// </summary>
        public static List<Finding> GetFindigsFromDatabase(ITemplateCheckpoint udo)
        {
            List<Finding> findings = new List<Finding>();
            // With no class, no WHERE clause is added and every finding is returned. Single quotes
            // in the value are doubled so the text stays one SQL string literal.
            string classCondition = string.IsNullOrWhiteSpace(udo.U_MIClass) ? ""
                : $" WHERE \"U_ClassCode\"=N'{udo.U_MIClass.Replace("'", "''")}'";
            // A category filter applies only when a class filter exists. Example: class "C1" with
            // an empty category gives just WHERE "U_ClassCode"=N'C1'.
            string categoryCondition = string.IsNullOrWhiteSpace(classCondition) || string.IsNullOrWhiteSpace(udo.U_MICategory) ? ""
                : $" AND \"U_CategoryCode\"=N'{udo.U_MICategory.Replace("'", "''")}'";
            // Generals are added only when both filters are set. SQL binds AND before OR, so the
            // condition means class-and-category matches, or any general finding.
            string generalCondition = string.IsNullOrWhiteSpace(categoryCondition) ? ""
                : $" OR \"U_General\"=N'Y'";

            QueryManager manager = new QueryManager();
            // The conditions are appended directly after Queries.GetFindings, so that text must
            // end where a WHERE clause can follow.
            manager.CommandText =
                $"{Queries.GetFindings}" +
                $"{classCondition}{categoryCondition}{generalCondition}";
            using (CTRecordset rs = manager.Execute())
            {
                int recordCount = rs.RecordCount;
                // An empty result returns an empty list, which leads ImportFindings to clear every
                // line.
                if (recordCount == 0)
                    return findings;

                for (int i = 0; i < recordCount; i++)
                {
                    dynamic code = rs.Fields.Item("Code").Value;
                    // Records with a blank code are skipped. MoveNext is still called so the loop
                    // advances to the next record.
                    if (string.IsNullOrWhiteSpace(code))
                    {
                        rs.MoveNext();
                        continue;
                    }
                    try
                    {
                        dynamic description = rs.Fields.Item("U_Description").Value;
                        dynamic classCode = rs.Fields.Item("U_ClassCode").Value;
                        dynamic categoryCode = rs.Fields.Item("U_CategoryCode").Value;
                        // Only the exact value "Y" counts as general. Any other value, including
                        // empty, gives false.
                        bool general = rs.Fields.Item("U_General").Value == "Y";
                        findings.Add(new Finding(code, description, classCode, categoryCode, general));
                    }
                    catch { }
                    rs.MoveNext();
                }

                return findings;
            }
        }

        /// <summary>
        /// Reads the unit chosen in the "UoMDs" user data source. Returns an empty string if
        /// reading the value throws. The form is not released here because the caller owns it.
        /// </summary>
        private string GetUoMFromDatasource(Form form)
        {
            string uom = "";
            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource ds = userDataSources.Item("UoMDs");
            try
            {
                uom = ds.ValueEx;
                return uom;
            }
            catch { }
            finally
            {
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
            }
            return uom;
        }
    }
}
