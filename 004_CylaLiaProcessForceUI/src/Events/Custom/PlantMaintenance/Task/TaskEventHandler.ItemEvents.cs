/*
 * Handles item events of the task form: choose-from-list picks, data-selector results, link
 * presses, attachment buttons and double-clicks, field validation, combo changes and tab switches.
 * Most handlers follow one pattern. They build an ITask through UdoFactoryClass and fill it from
 * the form with LoadFromForm, change the header or the current Checklists or Attachments line,
 * write the whole task back with LoadToForm, and move a saved form from OK to Update mode. The
 * fields DataSelectorType and DataSelectorRowNo carry the chosen checklist list and its zero-based
 * line from OnChooseFromListBefore to OnDataSelectionAfter. isDisplayAttachment and
 * TaskForm.IsFileDialogDisplayed link the attachment buttons to the double-click handlers on the
 * Path column. COM objects taken from the UI API are released in finally blocks, where form
 * freezes are also undone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using System.IO;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    partial class TaskEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts with no pending data selection: an empty selector type and row -1.
        /// OnDataSelectionAfter ignores results while the row is below zero. ItemsToValidate names
        /// the header fields and both matrices whose changes make OnValidateAfter reload the task.
        /// </summary>
        public TaskEventHandler()
        {
            DataSelectorType = "";
            DataSelectorRowNo = -1;

            // The capacity of 1 is only an initial size; the list grows to hold all six
            // identifiers added below.
            this.ItemsToValidate = new List<string>(1);
            this.ItemsToValidate.Add("CodeTbx");
            this.ItemsToValidate.Add("ClassTbx");
            this.ItemsToValidate.Add("TradeTbx");
            this.ItemsToValidate.Add("EstDurTbx");
            this.ItemsToValidate.Add("DORBEFEN_TSK1");
            this.ItemsToValidate.Add("DORBEFEN_TSK4");
        }
        /// <summary>
        /// Runs before a choose-from-list opens. For meter types it narrows the list to types tied
        /// to the row's MI code. For aspects and point types it replaces the standard list with the
        /// DataSelector form and cancels the standard one. Other lists pass through unchanged.
        /// choice and form are released in the outer finally on every path, early returns included.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var choice = itemEvent.CFL_Event;
            try
            {
                string uid = choice.ChooseFromListUID;
                switch (uid)
                {
                    case "CFLMeterTypes":
                        {
                            // ---- GET FORM DATA ---- 
                            ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                            task.LoadFromForm(form);
                            task.Checklists.SetCurrentLine(itemEvent.Row - 1);
                            string miCode = task.Checklists.U_MICode;
                            //--------------------------------
                            // ---- SET TYPE CONDITIONS ----
                            ChooseFromListCollection cfls = form.ChooseFromLists;
                            ChooseFromList typesCFL = cfls.Item(choice.ChooseFromListUID);
                            try
                            {
                                // Fetches the meter type codes linked to this line's MI code
                                // through the MeterReadingResources query.
                                List<string> types = PlantMaintenanceTools.GetData(MeterReadingResources.GetEmTypesWithSpecifiedMiCode,
                                miCode,
                                true);

                                // With no matching types the list would be empty, so the open is
                                // cancelled and a status message is shown; the inner finally still
                                // releases the list objects.
                                if (types.Count == 0)
                                {
                                    SetBubbleEvent(false);
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoEmTypesWhichAreAssignedToAnyMiCode");
                                    return;
                                }
                                // Conditions built from the found codes against the list's Code
                                // field restrict the pick to those meter types.
                                typesCFL.SetConditions(PlantMaintenanceTools.GetConditions(types, "Code"));
                            }
                            finally
                            {
                                // Released in reverse order of acquisition: the single list first,
                                // then the collection it came from.
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(typesCFL);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cfls);
                            }
                            break;
                        }
                    case "CFLCheckListAspects":
                        {
                            // Remembered for OnDataSelectionAfter, which runs after the user
                            // confirms in the DataSelector form and needs to know which list and
                            // which checklist line the result belongs to.
                            DataSelectorType = choice.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;
                            // ---- GET FORM DATA ---- 
                            ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                            task.LoadFromForm(form);
                            try
                            {
                                task.Checklists.SetCurrentLine(DataSelectorRowNo);
                                string miCode = task.Checklists.U_MICode;
                                // Without an MI code there are no aspects to offer; the message is
                                // shown and the finally still cancels the standard list.
                                if (string.IsNullOrWhiteSpace(miCode))
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
                                    return;
                                }
                                DataSelectorForm.FormUid = FormUID;
                                // The MI code goes into the query text through string.Format, so
                                // EscapeSqlLiteral first doubles any single quote in it.
                                DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetCurrentMIAspects, EscapeSqlLiteral(miCode));
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_Title");
                                // One caption per grid column: aspect, description, method code,
                                // nominal value, unit, then the minimum limit columns followed by
                                // the matching maximum limit columns.
                                DataSelectorForm.GridCaptions = new string[] {Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectDescriptionColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MethodCodeColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_NominalValueColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_UoMColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinCriticalColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinToleranceColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinStdWOColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinPrevWOColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeWOColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxCriticalColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxToleranceColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxStdWOColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxPrevWOColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeWOColumn"),
                                        };
                                // Opens the DataSelector form set up through the static
                                // DataSelectorForm settings just assigned.
                                FormDispatcher.Dispatch("DataSelector").LoadForm();
                            }
                            finally
                            {
                                // Runs on every path, including the empty MI code return, so the
                                // built-in choose-from-list never opens for this column.
                                SetBubbleEvent(false);
                            }
                            break;
                        }
                    case "CFLCheckListPointTypes":
                        {
                            // Follows the same flow as the aspects case, but for point types.
                            DataSelectorType = choice.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;
                            // ---- GET FORM DATA ---- 
                            ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                            task.LoadFromForm(form);
                            try
                            {
                                task.Checklists.SetCurrentLine(DataSelectorRowNo);
                                string miCode = task.Checklists.U_MICode;
                                if (string.IsNullOrWhiteSpace(miCode))
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
                                    return;
                                }
                                DataSelectorForm.FormUid = FormUID;
                                // Uses the point type query for the same MI code, escaped the same
                                // way.
                                DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetCurrentMIPointTypes, EscapeSqlLiteral(miCode));
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_Title");
                                DataSelectorForm.GridCaptions = new string[] {Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointTypeColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointTypeDescriptionColumn"),
                                        };
                                // Both point type columns, code and description, are shown in the
                                // grid.
                                DataSelectorForm.GridVisibles = new bool[] {
                                        true,
                                        true,
                                        };
                                FormDispatcher.Dispatch("DataSelector").LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                            break;
                        }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(choice);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Applies rows chosen in the DataSelector. It acts only when a selector form is registered
        /// and the target form is a task form. It also needs data to hold an entry with values and
        /// a checklist line to be remembered. Only the first entry in key order is used, even if
        /// several rows were chosen. The finally clears the selector and resets the row to -1, so
        /// one result is never applied twice.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if ((!string.IsNullOrEmpty(DataSelectorHolder.FormUid)) && IsTaskForm(FormUid))
            {
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);
                    // data.Keys[0] is the lowest key of the sorted list, so with keys 2 and 5 only
                    // the values of entry 2 are taken.
                    if ((data.Count > 0) && (data[data.Keys[0]].Count > 0) && (DataSelectorRowNo >= 0))
                    {
                        ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                        task.LoadFromForm(form, true);
                        switch (DataSelectorType)
                        {
                            case "CFLCheckListAspects":
                                if ((data.Count > 0) && (data[data.Keys[0]].Count > 0) && (DataSelectorRowNo != -1))
                                {
                                    // ---- GET FORM DATA ---- 
                                    task.Checklists.SetCurrentLine(DataSelectorRowNo);
                                    // The selector row must carry U_Aspect and U_AspectDescription
                                    // as strings; a missing key throws before LoadToForm and lands
                                    // in the catch, leaving the form unchanged.
                                    task.Checklists.U_Aspect = (string)data[data.Keys[0]]["U_Aspect"];
                                    task.Checklists.U_AspectDescription = (string)data[data.Keys[0]]["U_AspectDescription"];
                                    // LoadToForm writes the whole task back, so the edited line
                                    // shows in the matrix together with the values read from the
                                    // form.
                                    task.LoadToForm(form);
                                    // A saved document that gets a changed line moves from OK to
                                    // Update mode so the change can be saved; Add and Find modes
                                    // stay as they are.
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                break;
                            case "CFLCheckListPointTypes":
                                if ((data.Count > 0) && (data[data.Keys[0]].Count > 0) && (DataSelectorRowNo != -1))
                                {
                                    // ---- GET FORM DATA ---- 
                                    task.Checklists.SetCurrentLine(DataSelectorRowNo);
                                    // Same as for aspects, with the point type code and
                                    // description.
                                    task.Checklists.U_PointType = (string)data[data.Keys[0]]["U_PointType"];
                                    task.Checklists.U_PointTypeDescription = (string)data[data.Keys[0]]["U_PointTypeDescription"];
                                    task.LoadToForm(form);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are registered instead of rethrown; the finally still unfreezes the
                    // form and clears the selector state.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    // Both selector objects are disposed whether or not the data was applied.
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    // -1 marks that no checklist line is waiting for a selector result.
                    DataSelectorRowNo = -1;
                }
            }
        }
        /// <summary>
        /// Writes what the user picked in a choose-from-list into the task. Nothing happens in Find
        /// mode, with no selection, or with zero selected rows. Each case reads only the first
        /// selected row, index 0, and returns without change when its Code is empty. The checklist
        /// cases target the line of the clicked matrix row, which is Row - 1.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var choice = itemEvent.CFL_Event;
            var selectedObject = choice.SelectedObjects;
            try
            {
                // In Find mode no task is loaded or written back, so the standard handling of the
                // pick is left alone.
                if (form.Mode == BoFormMode.fm_FIND_MODE) return;
                // The null and zero-row checks come before the freeze, so these exits need no
                // unfreeze; the outer finally still releases the COM objects.
                if (selectedObject == null) return;
                SAPbouiCOM.DataRows selectedObjectsRows = selectedObject.Rows;
                try
                {
                    if (selectedObjectsRows.Count == 0) return;
                    try
                    {
                        // Freezing stops redraw while the task is reloaded; the matching
                        // Freeze(false) in the finally also runs on the early returns below.
                        form.Freeze(true);
                        // ---- GET FORM DATA ---- 
                        ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                        task.LoadFromForm(form, true);
                        switch (choice.ChooseFromListUID)
                        {
                            case "CFLClasses":
                                {
                                    // Takes the class code from the first selected row; an empty
                                    // code leaves the task untouched.
                                    string classCode = selectedObject.GetValue("Code", 0).ToString();
                                    if (string.IsNullOrEmpty(classCode)) return;
                                    // Only the header class changes; the rest of the task is
                                    // written back as it was read.
                                    task.U_Class = classCode;
                                    // ---- SET UI OBJECTS VALUES ---- 
                                    task.LoadToForm(form);
                                    // ---- SET FORM MODE ---- 
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                    break;
                                }
                            case "CFLTrades":
                                {
                                    string tradeCode = selectedObject.GetValue("Code", 0).ToString();
                                    if (string.IsNullOrEmpty(tradeCode)) return;
                                    // Sets the header trade, written back the same way as the
                                    // class.
                                    task.U_Trade = tradeCode;
                                    // ---- SET UI OBJECTS VALUES ---- 
                                    task.LoadToForm(form);
                                    // ---- SET FORM MODE ---- 
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                    break;
                                }
                            case "CFLCheckpoints":
                                {
                                    string checkCode = selectedObject.GetValue("Code", 0).ToString();
                                    if (string.IsNullOrEmpty(checkCode)) return;
                                    task.Checklists.SetCurrentLine(itemEvent.Row - 1);
                                    // The new sequence is the highest sequence over all checklist
                                    // lines plus 10, the current line included: with lines at 10
                                    // and 20 and the new line at 0, the new line gets 30.
                                    task.Checklists.U_Sequence = task.Checklists.Select(x => x.U_Sequence).Max() + 10;
                                    task.Checklists.U_CheckCode = checkCode;
                                    task.Checklists.U_CheckScope = selectedObject.GetValue("U_CheckScope", 0).ToString();
                                    // Type, status and priority arrive as stored text and are
                                    // turned into enum values by their converters. Required entry
                                    // and follow-up become Yes only for an exact "Y"; anything
                                    // else becomes No.
                                    task.Checklists.U_Type = CheckpointTypeConverter.Convert(selectedObject.GetValue("U_Type", 0).ToString());
                                    task.Checklists.U_RequiredEntry = selectedObject.GetValue("U_RequiredEntry", 0).ToString() == "Y"
                                        ? YesNoType.Yes
                                        : YesNoType.No;
                                    // The remaining checkpoint fields are copied as text from the
                                    // chosen checkpoint record into the same line.
                                    task.Checklists.U_MeterType = selectedObject.GetValue("U_MeterType", 0).ToString();
                                    task.Checklists.U_FollowUp = selectedObject.GetValue("U_FollowUp", 0).ToString() == "Y"
                                        ? YesNoType.Yes
                                        : YesNoType.No;
                                    task.Checklists.U_MICode = selectedObject.GetValue("U_MICode", 0).ToString();
                                    task.Checklists.U_Aspect = selectedObject.GetValue("U_Aspect", 0).ToString();
                                    task.Checklists.U_AspectDescription = selectedObject.GetValue("U_AspectDescription", 0).ToString();
                                    task.Checklists.U_PointType = selectedObject.GetValue("U_PointType", 0).ToString();
                                    task.Checklists.U_PointTypeDescription = selectedObject.GetValue("U_PointTypeDescription", 0).ToString();
                                    task.Checklists.U_TemplateMainOrder = selectedObject.GetValue("U_TemplateMainOrder", 0).ToString();
                                    task.Checklists.U_MainOrderStatus = MaintenanceOrderStatusConverter.Convert(selectedObject.GetValue("U_MainOrderStatus", 0).ToString());
                                    task.Checklists.U_MainOrderPriority = MaintenanceOrderPriorityConverter.Convert(selectedObject.GetValue("U_MainOrderPriority", 0).ToString());
                                    // Stamps the line with the signature of the connected company
                                    // user and today's date.
                                    task.Checklists.U_UpdatedBy = ConnectionHolder.GetCompany("").UserSignature.ToString();
                                    task.Checklists.U_UpdateDate = DateTime.Today;
                                    (task as API.Documents.PlantMaintenance.Task.Task).UpdateChecklistDataSources();

                                    // ---- SET UI OBJECTS VALUES ---- 
                                    task.LoadToForm(form);
                                    // Must follow LoadToForm so the column access of the checklist
                                    // matrix is recomputed from the reloaded task, which now holds
                                    // the new checkpoint's type.
                                    TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, task);

                                    // ---- SET FORM MODE ---- 
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                    break;
                                }
                            case "CFLMeterTypes":
                                {
                                    string meterType = selectedObject.GetValue("Code", 0).ToString();
                                    if (string.IsNullOrEmpty(meterType)) return;
                                    // Only the meter type of the line changes; the checklist data
                                    // sources are then refreshed through the concrete Task before
                                    // the reload.
                                    task.Checklists.SetCurrentLine(itemEvent.Row - 1);
                                    task.Checklists.U_MeterType = meterType;
                                    (task as API.Documents.PlantMaintenance.Task.Task).UpdateChecklistDataSources();

                                    // ---- SET UI OBJECTS VALUES ---- 
                                    task.LoadToForm(form);

                                    // ---- SET FORM MODE ---- 
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                    break;
                                }
                            case "CFLMICodes":
                                {
                                    string miCode = selectedObject.GetValue("Code", 0).ToString();
                                    if (string.IsNullOrEmpty(miCode)) return;
                                    task.Checklists.SetCurrentLine(itemEvent.Row - 1);
                                    // Sets the line's MI code and refreshes the checklist data
                                    // sources before the task is written back.
                                    task.Checklists.U_MICode = miCode;
                                    (task as API.Documents.PlantMaintenance.Task.Task).UpdateChecklistDataSources();

                                    // ---- SET UI OBJECTS VALUES ---- 
                                    task.LoadToForm(form);

                                    // ---- SET FORM MODE ---- 
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                    break;
                                }
                        }
                    }
                    finally
                    {
                        // Always undoes the freeze, also after the early returns for empty codes.
                        form.Freeze(false);
                    }
                }
                finally
                {
                    // The selected rows object is released before the outer finally releases the
                    // selection it came from.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(selectedObjectsRows);
                }
            }
            finally
            {
                // selectedObject may be null here after the early return; it is passed to the
                // release helper all the same.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(selectedObject);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(choice);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Runs before an item press. A press on the attachment matrix is cancelled unless
        /// isDisplayAttachment is set. The class and trade links open their master data. Browse,
        /// Display and Delete act on the attachment lines. Browse and Display work by simulating a
        /// double-click on the Path cell, which drives OnDoubleClickBefore and OnDoubleClickAfter.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "DORBEFEN_TSK4":
                        {
                            // Presses on the attachment matrix go through only while
                            // isDisplayAttachment is true; DisplayBtn sets it and BrowseBtn clears
                            // it just before their simulated double-clicks.
                            if (!isDisplayAttachment) SetBubbleEvent(false);
                            break;
                        }
                    case "ClassLnk":
                        {
                            ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                            task.LoadFromForm(form);
                            // Nothing opens when the task has no class code.
                            if (string.IsNullOrEmpty(task.U_Class)) return;
                            // The class form is opened through the dispatcher; the code is not
                            // passed in this call.
                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                            break;
                        }
                    case "TradeLnk":
                        {
                            ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                            task.LoadFromForm(form);
                            if (string.IsNullOrEmpty(task.U_Trade)) return;
                            // Opens the trade master data keyed on the task's trade code.
                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_Trade", task.U_Trade, API.Core.ObjectTypes.trades, false);
                            break;
                        }
                    // Double-clicks the Path cell, column index 2, on the matrix row numbered by
                    // the attachment count, so three attachments give row 3. OnDoubleClickBefore
                    // raises the file dialog flag if that line has no path, and otherwise expands
                    // the path as Display does.
                    case "BrowseBtn":
                        try
                        {
                            form.Freeze(true);
                            ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                            task.LoadFromForm(form);
                            SAPbouiCOM.Items items = form.Items;
                            SAPbouiCOM.Item item = items.Item("DORBEFEN_TSK4");
                            Matrix oMatrix = item.Specific as Matrix;
                            Columns columns = oMatrix.Columns;
                            Column pathColumn = columns.Item(2);
                            Cells cells = pathColumn.Cells;
                            Cell cell = cells.Item(task.Attachments.Count);
                            try
                            {
                                // The cell is focused before the click; isDisplayAttachment is
                                // cleared first, so presses on the matrix are cancelled while
                                // browsing.
                                oMatrix.SetCellFocus(task.Attachments.Count, 2);
                                isDisplayAttachment = false;
                                // The simulated double-click raises the double-click events
                                // handled in the attachments region below.
                                cell.Click(BoCellClickType.ct_Double, 0);
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cell);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cells);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(pathColumn);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oMatrix);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;
                    case "DisplayBtn":
                        try
                        {
                            form.Freeze(true);
                            ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                            task.LoadFromForm(form);
                            // GetSelectedRow gives a 1-based matrix row or -1. The bound check
                            // keeps row - 1 inside the attachment lines, so with two attachments
                            // only rows 1 and 2 are used.
                            int selectedRow = CylaLia.Core.UI.Tools.UITools.GetSelectedRow(form, "DORBEFEN_TSK4");
                            if (selectedRow != -1 && selectedRow - 1 < task.Attachments.Count)
                            {
                                task.Attachments.SetCurrentLine(selectedRow - 1);
                                // Only a line with a stored path is displayed; lines without a
                                // path are ignored.
                                if (!string.IsNullOrEmpty(task.Attachments.U_Path))
                                {
                                    SAPbouiCOM.Items items = form.Items;
                                    SAPbouiCOM.Item item = items.Item("DORBEFEN_TSK4");
                                    Matrix oMatrix = item.Specific as Matrix;
                                    Columns columns = oMatrix.Columns;
                                    Column pathColumn = columns.Item(2);
                                    Cells cells = pathColumn.Cells;
                                    // Unlike Browse, the cell is taken on the selected row itself,
                                    // without setting focus first.
                                    Cell cell = cells.Item(selectedRow);
                                    try
                                    {
                                        // Set before the click so presses on the matrix during
                                        // display are not cancelled.
                                        isDisplayAttachment = true;
                                        cell.Click(BoCellClickType.ct_Double, 0);
                                    }
                                    finally
                                    {
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cell);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cells);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(pathColumn);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oMatrix);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;
                    case "DeleteBtn":
                        try
                        {
                            form.Freeze(true);
                            ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                            task.LoadFromForm(form);
                            // Deletion uses the same selected-row and bound checks as Display.
                            int selectedRow = CylaLia.Core.UI.Tools.UITools.GetSelectedRow(form, "DORBEFEN_TSK4");
                            if (selectedRow != -1 && selectedRow - 1 < task.Attachments.Count)
                            {
                                task.Attachments.SetCurrentLine(selectedRow - 1);
                                if (!string.IsNullOrEmpty(task.Attachments.U_Path))
                                {
                                    // Removes the line at its 0-based position, so matrix row 3 is
                                    // position 2; only lines with a path are removed. The matrix
                                    // is then reloaded.
                                    task.Attachments.DelRowAtPos(selectedRow - 1);
                                    task.LoadToForm(form);
                                }
                            }
                            // Outside Add mode the form moves to Update mode even when no line was
                            // removed.
                            if (form.Mode != BoFormMode.fm_ADD_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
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
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Opens the record behind a linked column of the checklist matrix for the clicked row.
        /// Links on other items are ignored, and an empty value opens nothing. Master data forms
        /// get the value as their key, while the meter type and findings links only dispatch their
        /// forms.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // Only links in the checklist matrix are handled; the finally still releases the
                // form on this return.
                if (itemEvent.ItemUID != "DORBEFEN_TSK1") return;
                switch (itemEvent.ColUID)
                {
                    case "CheckCode":
                        {
                            ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                            task.LoadFromForm(form);
                            task.Checklists.SetCurrentLine(itemEvent.Row - 1);
                            // Opens the task checkpoint template whose code is on the clicked
                            // line.
                            if (string.IsNullOrEmpty(task.Checklists.U_CheckCode)) return;
                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_TempCheck", task.Checklists.U_CheckCode, API.Core.ObjectTypes.taskTempCheckpoints, false);
                            break;
                        }
                    case "MeterType1":
                        {
                            ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                            task.LoadFromForm(form);
                            task.Checklists.SetCurrentLine(itemEvent.Row - 1);
                            if (string.IsNullOrEmpty(task.Checklists.U_MeterType)) return;
                            // The meter type form is dispatched without passing the line's meter
                            // type.
                            FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();
                            break;
                        }
                    case "Findings":
                        {
                            ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                            task.LoadFromForm(form);
                            task.Checklists.SetCurrentLine(itemEvent.Row - 1);
                            if (string.IsNullOrEmpty(task.Checklists.U_Findings)) return;
                            FormDispatcher.Dispatch("DORBEFEN_InsFind").LoadForm();
                            break;
                        }
                    case "MICode":
                        {
                            ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                            task.LoadFromForm(form);
                            task.Checklists.SetCurrentLine(itemEvent.Row - 1);
                            if (string.IsNullOrEmpty(task.Checklists.U_MICode)) return;
                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", task.Checklists.U_MICode, API.Core.ObjectTypes.assetMI, false);
                            break;
                        }
                    case "TempMO":
                        {
                            ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                            task.LoadFromForm(form);
                            task.Checklists.SetCurrentLine(itemEvent.Row - 1);
                            if (string.IsNullOrEmpty(task.Checklists.U_TemplateMainOrder)) return;
                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", task.Checklists.U_TemplateMainOrder, API.Core.ObjectTypes.maintenanceOrderTemplates, false);
                            break;
                        }
                    case "PhsMICode":
                        {
                            ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                            task.LoadFromForm(form);
                            (task as API.Documents.PlantMaintenance.Task.Task).UpdateChecklistDataSources();
                            // The link reads DS_PhysicalMICode rather than a stored field, so the
                            // checklist data sources are refreshed right after loading and before
                            // the line is chosen.
                            task.Checklists.SetCurrentLine(itemEvent.Row - 1);
                            if (string.IsNullOrEmpty(task.Checklists.DS_PhysicalMICode)) return;
                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", task.Checklists.DS_PhysicalMICode, API.Core.ObjectTypes.assetMI, false);
                            break;
                        }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Uses the form's "Load" user data source as a countdown of matrix loads to suppress.
        /// While it holds a positive number, each load is cancelled and the number drops by one, so
        /// 2 cancels the next two loads and lets the third through. A value that does not convert
        /// to an integer, such as an empty string, throws and is swallowed, and the load goes
        /// ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            DataSource formDataSource = form.DataSources;
            UserDataSources userDataSources = formDataSource.UserDataSources;
            UserDataSource userDataSource = userDataSources.Item("Load");
            try
            {
                // Zero or a negative count lets the load proceed without change.
                int counter = Convert.ToInt32(userDataSource.ValueEx);
                if (counter > 0)
                {
                    SetBubbleEvent(false);
                    // The lowered count is written back so the next load event sees it.
                    userDataSource.ValueEx = (counter - 1).ToString();
                }
            }
            catch { }
            finally
            {
                // The data source objects are released from the innermost outward, then the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// After any item press, sets the form settings to match the clicked tab; items that are
        /// not tabs fall through to ChangeFolder's default.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                ChangeFolder(form, itemEvent.ItemUID);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        #region Attachments
        /// <summary>
        /// Before a double-click on the Path column of the attachment matrix. If the line has a
        /// path, the cell gets the full file path built from folder and file name, so Docs and
        /// a.pdf give Docs\a.pdf. If it has no path, TaskForm.IsFileDialogDisplayed is set so the
        /// after-handler treats the result as a newly picked file.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var itemId = itemEvent.ItemUID;
            if (itemId == "DORBEFEN_TSK4" &&
                itemEvent.ColUID == "Path")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);

                    ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                    task.LoadFromForm(form);
                    task.Attachments.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(task.Attachments.U_Path))
                    {
                        // The full path is written only into the form; OnDoubleClickAfter cuts it
                        // back to the folder.
                        task.Attachments.U_Path = Path.Combine(task.Attachments.U_Path, task.Attachments.U_FileName);
                        task.LoadToForm(form);
                    }
                    else
                    {
                        // A static flag on TaskForm, read and cleared by OnDoubleClickAfter.
                        TaskForm.IsFileDialogDisplayed = true;
                    }
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }
        /// <summary>
        /// After a double-click on the Path column. When the file dialog flag is set, it is cleared
        /// and the picked full path in U_Path is split into folder and file name, with today as the
        /// attachment date. Otherwise the expanded path from the before-handler is cut back to its
        /// folder, so U_Path again holds only the directory. Either way the task is written back to
        /// the form.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var itemId = itemEvent.ItemUID;
            if (itemId == "DORBEFEN_TSK4" &&
                itemEvent.ColUID == "Path")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                    task.LoadFromForm(form);

                    // The flag is cleared before anything else, so one dialog result is handled
                    // only once.
                    if (TaskForm.IsFileDialogDisplayed)
                    {
                        TaskForm.IsFileDialogDisplayed = false;
                        task.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(task.Attachments.U_Path))
                        {
                            string path = task.Attachments.U_Path;
                            // For Docs\a.pdf the path becomes Docs and the file name a.pdf.
                            task.Attachments.U_Path = Path.GetDirectoryName(path);
                            task.Attachments.U_AttDate = DateTime.Today;
                            task.Attachments.U_FileName = Path.GetFileName(path);

                            // A newly attached file marks a saved task as changed; Add mode stays
                            // as it is.
                            if (form.Mode != BoFormMode.fm_ADD_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else
                    {
                        task.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        // Reverses the Path.Combine from the before-handler: Docs\a.pdf goes back
                        // to Docs.
                        task.Attachments.U_Path = Path.GetDirectoryName(task.Attachments.U_Path);
                    }
                    // Runs for both branches, including a dialog that left the path empty.
                    task.LoadToForm(form);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }
        #endregion
        /// <summary>
        /// Checks a changed estimated duration before it is accepted. Text that
        /// MaintenanceOrderTools can read as a TimeSpan is stored on the task, and the task is
        /// reloaded into the form. Any other text resets the field to 0:00:00 and cancels the
        /// validation.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
            {
                switch (itemEvent.ItemUID)
                {
                    case "EstDurTbx":
                        {
                            var form = itemEvent.CurrentForm;
                            // The freeze is set before the try but undone in its finally, after
                            // the edit text, item and items objects are released.
                            form.Freeze(true);
                            SAPbouiCOM.Items items = form.Items;
                            SAPbouiCOM.Item item = items.Item(itemEvent.ItemUID);
                            SAPbouiCOM.EditText editText = item.Specific as SAPbouiCOM.EditText;
                            try
                            {
                                TimeSpan? ts = null;
                                // ts stays null unless the conversion succeeds, so ts.Value is
                                // read only on the success branch.
                                if (MaintenanceOrderTools.ConvertStringAsTimeSpan(editText.Value, ref ts))
                                {
                                    ITask task = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.tasks) as ITask;
                                    task.LoadFromForm(form, true);
                                    task.U_EstimatedDuration = ts.Value;
                                    task.LoadToForm(form);
                                }
                                else
                                {
                                    // An unreadable duration is replaced by zero, and the
                                    // validation does not go through.
                                    editText.Value = ("0:00:00");
                                    SetBubbleEvent(false);
                                }
                            }
                            finally
                            {
                                // Releases the three UI objects in one call, innermost first.
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(editText, item, items);
                                form.Freeze(false);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                            }
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// After a change to any item listed in ItemsToValidate, reloads the task and fills an
        /// empty language with "U" before writing it back.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                    task.LoadFromForm(form, true);
                    // Only an empty language is set; an existing value is kept.
                    if (string.IsNullOrEmpty(task.U_Language)) task.U_Language = "U";
                    task.LoadToForm(form);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }
        /// <summary>
        /// Reacts only to a changed Type combo in the checklist matrix and recomputes which
        /// checklist columns can be accessed. The early returns sit inside the try, so the freeze
        /// is always undone.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.ItemChanged)
                return;
            var form = itemEvent.CurrentForm;
            try
            {
                form.Freeze(true);

                string itemUid = itemEvent.ItemUID;
                if (itemUid != "DORBEFEN_TSK1")
                {
                    return;
                }
                string colUid = itemEvent.ColUID;
                if (colUid != "Type")
                {
                    return;
                }
                ITask task = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.tasks) as ITask;
                task.LoadFromForm(form);
                // Column access is taken from the task as reloaded, which includes the newly
                // selected type.
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, task);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Limits this handler to events from forms of type DORBEFEN_Task.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "DORBEFEN_Task";

        #region OpePrivate

        /// <summary>
        /// Tells whether the form is a task form; the form fetched for the check is released.
        /// </summary>
        private static bool IsTaskForm(string formUid)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(formUid);
            try
            {
                return form.TypeEx == "DORBEFEN_Task";
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal, so it's becomes it''s; null
        /// stays null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            // Only single quotes are changed; every other character passes through as it is.
            return value == null ? null : value.Replace("'", "''");
        }

        private Dictionary<string, string> GetCheckpointData(string code)
        {
            // The capacity of 1 is only an initial size; three keys are added.
            Dictionary<string, string> defaultData = new Dictionary<string, string>(1);
            defaultData.Add("Template", "");
            defaultData.Add("Status", "");
            defaultData.Add("Priority", "");

            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OTCH";

            qm.SetSimpleResultFields(new string[] {
                        "U_TemplateMainOrder",
                        "U_MainOrderStatus",
                        "U_MainOrderPriority",
                    });
            using (CTRecordset ctRecordset = qm.ExecuteSimpleParameters(""))
            {
                // With no records the defaults are returned, so callers always get all three keys.
                if (ctRecordset.RecordCount == 0)
                    return defaultData;

                // Field values are turned into text, so each key holds a string whatever the
                // column type.
                defaultData["Template"] = ctRecordset.Fields.Item("U_TemplateMainOrder").Value.ToString();
                defaultData["Status"] = ctRecordset.Fields.Item("U_MainOrderStatus").Value.ToString();
                defaultData["Priority"] = ctRecordset.Fields.Item("U_MainOrderPriority").Value.ToString();
            }
            return defaultData;
        }

        /// <summary>
        /// Each tab press freezes the form and sets the form settings. The checklist and attachment
        /// tabs enable them for their own matrix, and the other two tabs disable them. The finally
        /// always unfreezes, also for items that are not tabs, where no freeze was set.
        /// </summary>
        private void ChangeFolder(SAPbouiCOM.Form form, string itemId)
        {
            try
            {
                switch (itemId)
                {
                    case "InsTab":
                        form.Freeze(true);
                        form.Settings.Enabled = false;
                        break;
                    case "CheckTab":
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        // The form settings now apply to the checklist matrix; the attachment tab
                        // points them at DORBEFEN_TSK4 instead.
                        form.Settings.MatrixUID = "DORBEFEN_TSK1";
                        break;
                    case "RmkTab":
                        form.Freeze(true);
                        form.Settings.Enabled = false;
                        break;
                    case "AttTab":
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "DORBEFEN_TSK4";
                        break;
                    default:
                        break;
                }
            }
            finally
            {
                // Undoes the freeze set by the matching case.
                form.Freeze(false);
            }
        }

        #endregion
    }
}
