/*
 * Handles UI events for the form type DORBEFEN_Task: choose-from-list pickers, link arrows,
 * attachment buttons, field validation, combo changes and tab switches. Most handlers read the
 * whole form into an ITask document with LoadFromForm, change a header field or the current
 * Checklists line, write it back with LoadToForm and then move the form from OK mode to Update
 * mode. For aspects, point types and maintenance order templates, the Before choose-from-list
 * handler records the picker and the zero-based row in DataSelectorType and DataSelectorRowNo and
 * opens the DataSelector form in place of the standard list. OnDataSelectionAfter later applies
 * the returned row using that stored state. COM objects taken from the form are released in
 * finally blocks, and TaskForm.IsFileDialogDisplayed carries attachment dialog state from the
 * double-click Before handler to the After handler.
 */
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using DI = CylaLia.Core.DI;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.UI;
using System.Linq;
using DataSelectorForm = CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm;
using DataSelectorHolder = CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    /// <summary>
    /// Registered for events of the DORBEFEN_Task form type, and HandleEvent applies the same type
    /// check per event.
    /// </summary>
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Task")]
    internal class TaskEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Resets the data-selector state and lists the item UIDs whose changes OnValidateAfter
        /// reacts to.
        /// </summary>
        public TaskEventHandler()
        {
            // Clears the stored picker type, so no data-selector case matches until a
            // choose-from-list handler sets one.
            DataSelectorType = "";
            // A row of -1 marks that no selector is pending; OnDataSelectionAfter does nothing
            // unless the row is zero or more.
            DataSelectorRowNo = -1;

            // Only these UIDs trigger the language default in OnValidateAfter; the initial
            // capacity of 1 just grows as the six entries are added.
            ItemsToValidate = new List<string>(1);
            ItemsToValidate.Add("CodeTbx");
            ItemsToValidate.Add("ClassTbx");
            ItemsToValidate.Add("TradeTbx");
            ItemsToValidate.Add("EstDurTbx");
            ItemsToValidate.Add("DORBEFEN_TSK1");
            ItemsToValidate.Add("DORBEFEN_TSK4");
        }

        /// <summary>
        /// Runs before a choose-from-list window opens, either narrowing its conditions or
        /// replacing it with the DataSelector form, depending on which list was triggered.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form and the CFL event are COM objects released in the outer finally, whichever
            // case runs.
            Form oForm = itemEvent.CurrentForm;
            ChooseFromListEvent oCFLEvent = itemEvent.CFL_Event;
            try
            {
                switch (oCFLEvent.ChooseFromListUID)
                {
                    // The maintainable-item list gets its conditions from PlantMaintenanceTools
                    // before it opens; the four empty arguments are passed as they stand.
                    case "CFLMICodes":
                        ChooseFromListCollection oCFLs = oForm.ChooseFromLists;
                        ChooseFromList oCFL = oCFLs.Item(oCFLEvent.ChooseFromListUID);
                        try
                        {
                            oCFL.SetConditions(PlantMaintenanceTools.GetMaintenableItemChooseFromListConditions("", "", "", ""));
                        }
                        finally
                        {
                            // The list and its collection are released even if SetConditions
                            // throws.
                            DI.Tools.Memory.ReleaseComObject(oCFL);
                            DI.Tools.Memory.ReleaseComObject(oCFLs);
                        }
                        break;
                    // Meter types are limited to those linked to the MI code on the clicked
                    // checklist row, so the task is loaded from the form to read that row.
                    case "CFLMeterTypes":
                        ITask oTask = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                        (oTask as UIUDOBean).LoadFromForm(oForm);
                        oTask.Checklists.SetCurrentLine(itemEvent.Row - 1);
                        ChooseFromListCollection oCFLeCollection = oForm.ChooseFromLists;
                        ChooseFromList oCFLeList = oCFLeCollection.Item(oCFLEvent.ChooseFromListUID);
                        try
                        {
                            List<string> specifiedEmTypes =
                                PlantMaintenanceTools.GetData(MeterReadingResources.GetEmTypesWithSpecifiedMiCode, oTask.Checklists.U_MICode, true);
                            // When no meter type is linked to the row's MI code, the list is not
                            // opened at all and a status message explains why.
                            if (specifiedEmTypes.Count == 0)
                            {
                                SetBubbleEvent(false);
                                StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoEmTypesWhichAreAssignedToAnyMiCode");
                                // This break leaves the switch, but the finally block still
                                // releases the list objects first.
                                break;
                            }
                            // Builds conditions so that only the returned type codes appear,
                            // matched on the Code field.
                            oCFLeList.SetConditions(PlantMaintenanceTools.GetConditions(specifiedEmTypes, "Code"));
                        }
                        finally
                        {
                            DI.Tools.Memory.ReleaseComObject(oCFLeList);
                            DI.Tools.Memory.ReleaseComObject(oCFLeCollection);
                        }
                        break;
                    // Aspects come from the DataSelector form, so the picker type and 0-based row
                    // are stored for OnDataSelectionAfter to use.
                    case "CFLCheckListAspects":
                        DataSelectorType = oCFLEvent.ChooseFromListUID;
                        DataSelectorRowNo = itemEvent.Row - 1;
                        ITask oTaskAc = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                        (oTaskAc as UIUDOBean).LoadFromForm(oForm);
                        try
                        {
                            oTaskAc.Checklists.SetCurrentLine(DataSelectorRowNo);
                            string miCodeId = oTaskAc.Checklists.U_MICode;
                            // Without an MI code on the row there is nothing to look up, so only a
                            // message is shown; the finally below still stops the standard list.
                            if (string.IsNullOrWhiteSpace(miCodeId))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
                                break;
                            }
                            DataSelectorForm.FormUid = FormUID;
                            // The MI code is inserted into the query text with single quotes
                            // doubled, so a code such as A'1 becomes A''1 inside the SQL literal.
                            DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetCurrentMIAspects, miCodeId.Replace("'", "''"));
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_Title");
                            // Captions are given in the column order of the aspects query,
                            // seventeen columns in all.
                            DataSelectorForm.GridCaptions =
                                new string[] { Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectColumn")
                            , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectDescriptionColumn")
                            , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MethodCodeColumn")
                            , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_NominalValueColumn")
                            , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_UoMColumn")
                            , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeColumn")
                            , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinCriticalColumn")
                            , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinToleranceColumn")
                            , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinStdWOColumn")
                            , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinPrevWOColumn")
                            , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeWOColumn")
                            , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeColumn")
                            , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxCriticalColumn")
                            , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxToleranceColumn")
                            , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxStdWOColumn")
                            , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxPrevWOColumn")
                            , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeWOColumn")
                            };
                            // The DataSelector form picks up the static settings above when it
                            // loads, so they must be set before this call.
                            FormDispatcher.Dispatch("DataSelector").LoadForm();
                            break;
                        }
                        finally
                        {
                            // Bubbling is stopped on every path out of this case, so the standard
                            // choose-from-list window never opens for aspects.
                            SetBubbleEvent(false);
                        }
                    // Follows the same steps as the aspects case, but with the point types query
                    // and two visible columns.
                    case "CFLCheckListPointTypes":
                        DataSelectorType = oCFLEvent.ChooseFromListUID;
                        DataSelectorRowNo = itemEvent.Row - 1;
                        ITask oTaskPt = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                        (oTaskPt as UIUDOBean).LoadFromForm(oForm);
                        try
                        {
                            oTaskPt.Checklists.SetCurrentLine(DataSelectorRowNo);
                            string miCodeId = oTaskPt.Checklists.U_MICode;
                            if (string.IsNullOrWhiteSpace(miCodeId))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
                                break;
                            }
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetCurrentMIPointTypes, miCodeId.Replace("'", "''"));
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_Title");
                            DataSelectorForm.GridCaptions =
                                new string[] { Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointTypeColumn")
                            , Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointTypeDescriptionColumn") };

                            // One flag for each caption; both point type columns are shown.
                            DataSelectorForm.GridVisibles = new bool[] { true, true };
                            FormDispatcher.Dispatch("DataSelector").LoadForm();
                            break;
                        }
                        finally
                        {
                            // As with aspects, the standard list is always suppressed here,
                            // whether or not the selector was opened.
                            SetBubbleEvent(false);
                        }
                    // Template maintenance orders use the DataSelector as well, seeded with the
                    // text already typed in the row's TempMO cell.
                    case "CFLTemplateMainOrder":
                        string srcItem = "";
                        srcItem = "DORBEFEN_TSK1";
                        string cell = "TempMO";
                        string tempMO = "";

                        // Both names are fixed just above, so the cell is read every time this
                        // case runs.
                        if (!string.IsNullOrEmpty(srcItem) && !string.IsNullOrEmpty(cell))
                        {
                            Items oItems = oForm.Items;
                            Item oItem = oItems.Item(srcItem);
                            Matrix oMatrix = oItem.Specific as Matrix;
                            Columns oColumns = oMatrix.Columns;
                            Column oColumn = oColumns.Item(cell);
                            Cells oCells = oColumn.Cells;
                            // Unlike checklist lines, matrix cells are addressed with the 1-based
                            // row from the event, so no offset is applied here.
                            Cell oCell = oCells.Item(itemEvent.Row);
                            EditText oEditText = oCell.Specific as SAPbouiCOM.EditText;
                            try
                            {
                                tempMO = oEditText.Value;
                            }
                            finally
                            {
                                // Releases the whole chain from edit text up to the item
                                // collection, even if reading the value fails.
                                DI.Tools.Memory.ReleaseComObject(oEditText, oCell, oCells, oColumn, oColumns, oMatrix, oItem, oItems);
                            }
                        }

                        // Passes the 0-based row so the selection can later be written to the
                        // matching checklist line.
                        OpenMOTemplatesDataSelector(FormUID, oCFLEvent.ChooseFromListUID, itemEvent.Row - 1, tempMO);
                        break;
                }
            }
            finally
            {
                DI.Tools.Memory.ReleaseComObject(oCFLEvent);
                DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Opens the DataSelector over maintenance order templates, filtering by prefix unless the
        /// typed value matches exactly one code.
        /// </summary>
        private void OpenMOTemplatesDataSelector(string formUID, string cflUid, int rowNo, string initialValue)
        {
            try
            {
                // Stored for OnDataSelectionAfter, which picks the template case from this type.
                DataSelectorType = cflUid;
                DataSelectorRowNo = rowNo;

                string cfldColumnName = "Code";
                bool tryIfMatchesExists = false;
                // Quotes are doubled so the value stays inside the N'...' literals below; a null
                // value becomes an empty string.
                string safeValue = (initialValue ?? "").Replace("'", "''");

                // With no typed value there is nothing to count, and the flag stays false, which
                // gives an unfiltered list.
                if (!string.IsNullOrEmpty(initialValue))
                {
                    try
                    {
                        using (var recordset = DI.Database.QueryManager.CreateRecordset(""))
                        {
                            // Counts templates whose Code equals the typed value exactly.
                            recordset.DoQuery(@"SELECT COUNT(1) FROM ""@DORBEFEN_OMOT"" WHERE """ + cfldColumnName + "\" = N'" + safeValue + "'");
                            if (recordset.RecordCount > 0)
                            {
                                // The flag is true when the count is not exactly one: for 0
                                // matches or more than one, the list is filtered; for exactly one,
                                // it is not.
                                tryIfMatchesExists = ((int)recordset.Fields.Item(0).Value != 1);
                            }
                        }
                    }
                    catch (Exception)
                    { }
                }

                string dsTable = @"SELECT ""Code"", ""U_ProblemCode"", ""U_MICode"" FROM ""@DORBEFEN_OMOT""";
                // Prefix filter only when the flag is set, for example a typed MO1 with no exact
                // match gives WHERE "Code" LIKE N'MO1%'.
                string filters = (!tryIfMatchesExists || string.IsNullOrEmpty(initialValue)) ? "" : " WHERE \"" + cfldColumnName + "\" LIKE N'" + safeValue + "%'";

                DataSelectorForm.FormUid = formUID;
                DataSelectorForm.FindByColumnName = cfldColumnName;
                // The search box starts with the typed value only in the filtered case; otherwise
                // it is blank.
                DataSelectorForm.InitSearchPhrase = tryIfMatchesExists ? initialValue : "";
                DataSelectorForm.DataTable = dsTable + filters;
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_TemplateCodeDataSelectorTitle");
                DataSelectorForm.GridCaptions =
                    new[] { Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_CodeColumn"),
                       Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_ProblemCodeColumn"),
                       Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_MICodeColumn")
                    };

                FormDispatcher.Dispatch("DataSelector").LoadForm();
            }
            finally
            {
                // The standard choose-from-list window is always suppressed, even if building or
                // opening the selector throws.
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Called when the DataSelector returns rows, and writes the first selected row into the
        /// checklist line recorded when the selector was opened.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Acts only while a selector holder is active and only for Task forms, since other
            // handlers get the same callback.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && IsTaskForm(FormUid))
            {
                Form oForm = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    oForm.Freeze(true);
                    // Requires at least one returned row with at least one field and a recorded
                    // row; otherwise the form is only unfrozen and the selector state cleared.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0 && DataSelectorRowNo >= 0)
                    {
                        ITask oTask = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                        (oTask as UIUDOBean).LoadFromForm(oForm);
                        // Chooses the column to update from the picker recorded in the Before
                        // handler; an unmatched type changes nothing.
                        switch (DataSelectorType)
                        {
                            case "CFLCheckListAspects":
                                if (data.Count > 0 && data[data.Keys[0]].Count > 0 && DataSelectorRowNo != -1)
                                {
                                    // The aspect code is taken from the U_Aspect field of the
                                    // first returned row; an empty value leaves the line
                                    // untouched.
                                    var aspect = ((string)data[data.Keys[0]]["U_Aspect"]);
                                    if (string.IsNullOrEmpty(aspect)) { break; }
                                    oTask.Checklists.SetCurrentLine(DataSelectorRowNo);
                                    // If the chosen aspect equals the current one, the field is
                                    // blanked first and then set back, so it passes through
                                    // another value before ending on the choice.
                                    if (oTask.Checklists.U_Aspect == aspect)
                                    {
                                        (oTask.Checklists as Checklist).U_Aspect = "";
                                    }
                                    (oTask.Checklists as Checklist).U_Aspect = aspect;
                                    (oTask as UIUDOBean).LoadToForm(oForm);
                                    // Only OK mode is switched to Update; Add mode stays as it is.
                                    if (oForm.Mode == BoFormMode.fm_OK_MODE)
                                    {
                                        oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                break;

                            case "CFLCheckListPointTypes":
                                if (data.Count > 0 && data[data.Keys[0]].Count > 0 && DataSelectorRowNo != -1)
                                {
                                    // Reads U_PointType from the first returned row and applies it
                                    // to the stored line as in the aspect case.
                                    var pointType = ((string)data[data.Keys[0]]["U_PointType"]);
                                    if (string.IsNullOrEmpty(pointType)) { break; }
                                    oTask.Checklists.SetCurrentLine(DataSelectorRowNo);
                                    if (oTask.Checklists.U_PointType == pointType)
                                    {
                                        (oTask.Checklists as Checklist).U_PointType = "";
                                    }
                                    (oTask.Checklists as Checklist).U_PointType = pointType;
                                    (oTask as UIUDOBean).LoadToForm(oForm);
                                    if (oForm.Mode == BoFormMode.fm_OK_MODE)
                                    {
                                        oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                break;

                            case "CFLTemplateMainOrder":
                                if (data.Count > 0 && data[data.Keys[0]].Count > 0 && DataSelectorRowNo != -1)
                                {
                                    // The template code comes from the Code column, the one set as
                                    // FindByColumnName when the selector was opened.
                                    var code = ((string)data[data.Keys[0]]["Code"]);
                                    if (string.IsNullOrEmpty(code)) { break; }
                                    oTask.Checklists.SetCurrentLine(DataSelectorRowNo);
                                    if (oTask.Checklists.U_TemplateMainOrder == code)
                                    {
                                        oTask.Checklists.U_TemplateMainOrder = "";
                                    }
                                    oTask.Checklists.U_TemplateMainOrder = code;
                                    (oTask as UIUDOBean).LoadToForm(oForm);
                                    if (oForm.Mode == BoFormMode.fm_OK_MODE)
                                    {
                                        oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are registered rather than rethrown, so the cleanup in finally still
                    // runs.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    oForm.Freeze(false);
                    // Disposes the selector and its holder, which also makes the holder check
                    // above fail until a new selector is opened.
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                    DI.Tools.Memory.ReleaseComObject(oForm);
                    // Resetting the row means a later callback without a fresh choose-from-list
                    // click is ignored; DataSelectorType keeps its value.
                    DataSelectorRowNo = -1;
                }
            }
        }

        /// <summary>
        /// Writes the code picked in a standard choose-from-list window into the task header or the
        /// clicked checklist line.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            ChooseFromListEvent oCFLEvent = itemEvent.CFL_Event;
            DataTable oDataTable = oCFLEvent.SelectedObjects;
            try
            {
                // Nothing is written in Find mode or when the window returned no selection.
                if (oForm.Mode != BoFormMode.fm_FIND_MODE && oDataTable != null)
                {
                    DataRows oDataRows = oDataTable.Rows;
                    try
                    {
                        if (oDataRows.Count > 0)
                        {
                            try
                            {
                                // The form is frozen while the task is loaded, changed and written
                                // back, and unfrozen in the inner finally.
                                oForm.Freeze(true);
                                ITask oTask = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                                (oTask as UIUDOBean).LoadFromForm(oForm);
                                switch (oCFLEvent.ChooseFromListUID)
                                {
                                    // Class and trade are header fields, so no checklist line is
                                    // selected in these cases.
                                    case "CFLClasses":
                                        // Takes the Code column of the first selected row; further
                                        // selected rows are ignored.
                                        var classCode = oDataTable.GetValue("Code", 0).ToString();
                                        if (string.IsNullOrEmpty(classCode)) { break; }
                                        // A code equal to the current one is blanked and set again
                                        // rather than assigned directly.
                                        if (oTask.U_Class == classCode)
                                        {
                                            oTask.U_Class = "";
                                        }
                                        oTask.U_Class = classCode;
                                        (oTask as UIUDOBean).LoadToForm(oForm);
                                        if (oForm.Mode == BoFormMode.fm_OK_MODE)
                                        {
                                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                        }
                                        break;

                                    case "CFLTrades":
                                        var tradeCode = oDataTable.GetValue("Code", 0).ToString();
                                        if (string.IsNullOrEmpty(tradeCode)) { break; }
                                        if (oTask.U_Trade == tradeCode)
                                        {
                                            oTask.U_Trade = "";
                                        }
                                        oTask.U_Trade = tradeCode;
                                        (oTask as UIUDOBean).LoadToForm(oForm);
                                        if (oForm.Mode == BoFormMode.fm_OK_MODE)
                                        {
                                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                        }
                                        break;

                                    case "CFLCheckpoints":
                                        var checkCode = oDataTable.GetValue("Code", 0).ToString();
                                        if (string.IsNullOrEmpty(checkCode)) { break; }
                                        // Checklist lines are 0-based, so the event row is reduced
                                        // by one.
                                        oTask.Checklists.SetCurrentLine(itemEvent.Row - 1);
                                        if (oTask.Checklists.U_CheckCode == checkCode)
                                        {
                                            oTask.Checklists.U_CheckCode = "";
                                        }
                                        oTask.Checklists.U_CheckCode = checkCode;
                                        (oTask.Checklists as Checklist).UpdateChecklistDataSources();
                                        (oTask as UIUDOBean).LoadToForm(oForm);
                                        // Column access depends on the new checkpoint, so it is
                                        // set after LoadToForm has updated the matrix.
                                        TaskForm.SetColumnsAccessOnCheckpointListMatrix(oForm, oTask);
                                        if (oForm.Mode == BoFormMode.fm_OK_MODE)
                                        {
                                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                        }
                                        break;

                                    // Meter type and MI code follow the checkpoint steps, but
                                    // without changing column access.
                                    case "CFLMeterTypes":
                                        var meterType = oDataTable.GetValue("Code", 0).ToString();
                                        if (string.IsNullOrEmpty(meterType)) { break; }
                                        oTask.Checklists.SetCurrentLine(itemEvent.Row - 1);
                                        if (oTask.Checklists.U_MeterType == meterType)
                                        {
                                            (oTask.Checklists as Checklist).U_MeterType = "";
                                        }
                                        (oTask.Checklists as Checklist).U_MeterType = meterType;
                                        (oTask.Checklists as Checklist).UpdateChecklistDataSources();
                                        (oTask as UIUDOBean).LoadToForm(oForm);
                                        if (oForm.Mode == BoFormMode.fm_OK_MODE)
                                        {
                                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                        }
                                        break;

                                    case "CFLMICodes":
                                        var miCode = oDataTable.GetValue("Code", 0).ToString();
                                        if (string.IsNullOrEmpty(miCode)) { break; }
                                        oTask.Checklists.SetCurrentLine(itemEvent.Row - 1);
                                        if (oTask.Checklists.U_MICode == miCode)
                                        {
                                            oTask.Checklists.U_MICode = "";
                                        }
                                        oTask.Checklists.U_MICode = miCode;
                                        (oTask.Checklists as Checklist).UpdateChecklistDataSources();
                                        (oTask as UIUDOBean).LoadToForm(oForm);
                                        if (oForm.Mode == BoFormMode.fm_OK_MODE)
                                        {
                                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                        }
                                        break;
                                }
                            }
                            finally
                            {
                                oForm.Freeze(false);
                            }
                        }
                    }
                    finally
                    {
                        // Rows are released before the data table, CFL event and form in the outer
                        // finally.
                        DI.Tools.Memory.ReleaseComObject(oDataRows);
                    }
                }
            }
            finally
            {
                DI.Tools.Memory.ReleaseComObject(oDataTable);
                DI.Tools.Memory.ReleaseComObject(oCFLEvent);
                DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Handles button and link presses on the Task form before the default action runs.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    // The class form is opened through the dispatcher only when a class is set on
                    // the task.
                    case "ClassLnk":
                        ITask oTask = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                        (oTask as UIUDOBean).LoadFromForm(oForm);
                        if (!string.IsNullOrEmpty(oTask.U_Class))
                        {
                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                        }
                        break;

                    // The trade form is opened on the task's trade code through the master-data
                    // opener.
                    case "TradeLnk":
                        ITask oTaskTr = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                        (oTaskTr as UIUDOBean).LoadFromForm(oForm);
                        if (!string.IsNullOrEmpty(oTaskTr.U_Trade))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_Trade", oTaskTr.U_Trade, ObjectTypes.Trade);
                        }
                        break;

                    // A click on the Path or FullPath columns of the attachments matrix is handled
                    // by the helper, which also decides whether the default action is stopped.
                    case "DORBEFEN_TSK4":
                        if (Attachments.AttachmentsMatrixPathColumnsClicked("DORBEFEN_TSK4", new List<string>() { "Path", "FullPath" }, itemEvent))
                        {
                            SetBubbleEvent(false);
                        }
                        break;

                    // Browse, display and delete all work on the attachments matrix, using its
                    // FullPath column for the file location.
                    case "BrowseBtn":
                        Attachments.BrowseForAttachmentFile(itemEvent.CurrentForm,
                                                            "DORBEFEN_TSK4",
                                                            "FullPath",
                                                            global::CylaLia.ProcessForce.API.Core.ObjectTypes.Task);
                        break;

                    case "DisplayBtn":
                        Attachments.DisplayAttachmentFile(itemEvent.CurrentForm,
                                                          "DORBEFEN_TSK4",
                                                          "FullPath",
                                                          global::CylaLia.ProcessForce.API.Core.ObjectTypes.Task);
                        break;

                    case "DeleteBtn":
                        Attachments.DeleteAttachmentFile(itemEvent.CurrentForm,
                                                         "DORBEFEN_TSK4",
                                                         global::CylaLia.ProcessForce.API.Core.ObjectTypes.Task);
                        break;
                }
            }
            finally
            {
                DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Opens the record behind a link arrow in the checklist matrix, using the value on the
        /// clicked line.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {
                // Only the checklist matrix is handled; links elsewhere are left to default
                // behaviour.
                if (itemEvent.ItemUID == "DORBEFEN_TSK1")
                {
                    switch (itemEvent.ColUID)
                    {
                        // Each case loads the task, selects line Row - 1 and opens a form only
                        // when that line's column has a value.
                        case "CheckCode":
                            ITask oTask = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                            (oTask as UIUDOBean).LoadFromForm(oForm);
                            oTask.Checklists.SetCurrentLine(itemEvent.Row - 1);
                            if (!string.IsNullOrEmpty(oTask.Checklists.U_CheckCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_TempCheck", oTask.Checklists.U_CheckCode, ObjectTypes.TemperatureCheckpoint);
                            }
                            break;

                        case "MeterType1":
                            ITask oTask1 = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                            (oTask1 as UIUDOBean).LoadFromForm(oForm);
                            oTask1.Checklists.SetCurrentLine(itemEvent.Row - 1);
                            if (!string.IsNullOrEmpty(oTask1.Checklists.U_MeterType))
                            {
                                // The meter type form is loaded through the dispatcher and not
                                // with the code, unlike the master-data cases.
                                FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();
                            }
                            break;

                        case "Findings":
                            ITask oTask2 = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                            (oTask2 as UIUDOBean).LoadFromForm(oForm);
                            oTask2.Checklists.SetCurrentLine(itemEvent.Row - 1);
                            if (!string.IsNullOrEmpty(oTask2.Checklists.U_Findings))
                            {
                                FormDispatcher.Dispatch("DORBEFEN_InsFind").LoadForm();
                            }
                            break;

                        case "MICode":
                            ITask oTask3 = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                            (oTask3 as UIUDOBean).LoadFromForm(oForm);
                            oTask3.Checklists.SetCurrentLine(itemEvent.Row - 1);
                            if (!string.IsNullOrEmpty(oTask3.Checklists.U_MICode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", oTask3.Checklists.U_MICode, ObjectTypes.OITM);
                            }
                            break;

                        case "TempMO":
                            ITask oTask4 = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                            (oTask4 as UIUDOBean).LoadFromForm(oForm);
                            oTask4.Checklists.SetCurrentLine(itemEvent.Row - 1);
                            if (!string.IsNullOrEmpty(oTask4.Checklists.U_TemplateMainOrder))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", oTask4.Checklists.U_TemplateMainOrder, ObjectTypes.OMOT);
                            }
                            break;

                        // The data sources of the line are refreshed before DS_PhysicalMICode is
                        // read, which no other case here does.
                        case "PhsMICode":
                            ITask oTask5 = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                            (oTask5 as UIUDOBean).LoadFromForm(oForm);
                            oTask5.Checklists.SetCurrentLine(itemEvent.Row - 1);
                            (oTask5.Checklists as Checklist).UpdateChecklistDataSources();
                            if (!string.IsNullOrEmpty(oTask5.Checklists.DS_PhysicalMICode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", oTask5.Checklists.DS_PhysicalMICode, ObjectTypes.OITM);
                            }
                            break;
                    }
                }
            }
            finally
            {
                DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Cancels matrix loads while the form's user data source Load holds a positive count,
        /// lowering the count by one each time.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            DataSource dataSource = oForm.DataSources;
            UserDataSources uds = dataSource.UserDataSources;
            UserDataSource ds = uds.Item("Load");
            int count = 0;
            try
            {
                // For example, a value of 2 cancels the next two loads (2 to 1, then 1 to 0) and
                // the third proceeds.
                count = Convert.ToInt32(ds.ValueEx);
                if (count > 0)
                {
                    SetBubbleEvent(false);
                    ds.ValueEx = (--count).ToString();
                }
            }
            catch
            { }
            finally
            {
                DI.Tools.Memory.ReleaseComObject(ds, uds, dataSource, oForm);
            }
        }

        /// <summary>
        /// After an item press, switches the form settings to match the selected tab; presses on
        /// other items leave the settings unchanged.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {
                ChangeFolder(oForm, itemEvent.ItemUID);
            }
            finally
            {
                DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Before a double-click on the attachments matrix, lets the helper decide whether a file
        /// dialog was shown and whether to stop the event.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "DORBEFEN_TSK4")
            {
                bool eventBeforeDialogDisplayed;
                bool shoulBubbleEventBeStopped;

                Attachments.AttachmentsMatrixOnDoubleClickBefore("DORBEFEN_TSK4",
                                                                 "FullPath",
                                                                 new List<string>() { "Path", "FileName", "AttDate" },
                                                                 global::CylaLia.ProcessForce.API.Core.ObjectTypes.Task,
                                                                 itemEvent,
                                                                 out eventBeforeDialogDisplayed,
                                                                 out shoulBubbleEventBeStopped);

                // Saved on TaskForm so the After handler, which has no other link to this call,
                // can read it.
                TaskForm.IsFileDialogDisplayed = eventBeforeDialogDisplayed;
                if (shoulBubbleEventBeStopped)
                {
                    SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// Must follow the Before handler, which set TaskForm.IsFileDialogDisplayed; the helper may
        /// change the flag and the new value is stored back.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "DORBEFEN_TSK4")
            {
                bool eventBeforeDialogDisplayed = TaskForm.IsFileDialogDisplayed;
                Attachments.AttachmentsMatrixOnDoubleClickAfter("DORBEFEN_TSK4",
                                                                "FullPath",
                                                                global::CylaLia.ProcessForce.API.Core.ObjectTypes.Task,
                                                                itemEvent,
                                                                ref eventBeforeDialogDisplayed);
                TaskForm.IsFileDialogDisplayed = eventBeforeDialogDisplayed;
            }
        }

        /// <summary>
        /// Validates the estimated-duration text box and stores the parsed time on the task, or
        /// resets the text and blocks validation.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            TimeSpan? timeSpan = null;
            // Only changed values are checked, so leaving an untouched field does nothing.
            if (itemEvent.ItemChanged)
            {
                if (itemEvent.ItemUID == "EstDurTbx")
                {
                    Form oForm = itemEvent.CurrentForm;
                    oForm.Freeze(true);
                    Items oItems = oForm.Items;
                    Item oItemCode = oItems.Item(itemEvent.ItemUID);
                    EditText oEditText = oItemCode.Specific as EditText;
                    try
                    {
                        // On a successful parse, the duration is set on the task and the task is
                        // written back to the form.
                        if (MaintenanceOrderTools.ConvertStringAsTimeSpan(oEditText.Value, ref timeSpan))
                        {
                            ITask oTaskMain = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Task);
                            (oTaskMain as UIUDOBean).LoadFromForm(oForm);
                            oTaskMain.U_EstimatedDuration = timeSpan.Value;
                            (oTaskMain as UIUDOBean).LoadToForm(oForm);
                        }
                        else
                        {
                            // Text that does not parse is replaced with 0:00:00 and the event is
                            // stopped, so validation does not pass with the bad entry.
                            oEditText.Value = "0:00:00";
                            SetBubbleEvent(false);
                        }
                    }
                    finally
                    {
                        // Releases the item objects and then unfreezes before the form itself is
                        // released.
                        DI.Tools.Memory.ReleaseComObject(oEditText, oItemCode, oItems);
                        oForm.Freeze(false);
                        DI.Tools.Memory.ReleaseComObject(oForm);
                    }
                }
            }
        }

        /// <summary>
        /// After a watched field changes, fills U_Language with U when the task has no language
        /// yet.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
            {
                // Only UIDs listed in the constructor trigger this; other validated items are
                // skipped.
                if (ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form oForm = itemEvent.CurrentForm;
                    try
                    {
                        oForm.Freeze(true);
                        ITask oTaskMain = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                        (oTaskMain as UIUDOBean).LoadFromForm(oForm);
                        if (string.IsNullOrEmpty(oTaskMain.U_Language))
                        {
                            oTaskMain.U_Language = "U";
                        }
                        (oTaskMain as UIUDOBean).LoadToForm(oForm);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                        DI.Tools.Memory.ReleaseComObject(oForm);
                    }
                }
            }
        }

        /// <summary>
        /// Reacts to combo changes in the checklist matrix: a new type resets column access, and a
        /// follow-up source not allowed for the type is replaced with H.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
            {
                Form oForm = itemEvent.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    if (itemEvent.ItemUID == "DORBEFEN_TSK1")
                    {
                        switch (itemEvent.ColUID)
                        {
                            case "Type":
                                ITask oTaskMain = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                                (oTaskMain as UIUDOBean).LoadFromForm(oForm);
                                // The columns that can be edited depend on the line types, so
                                // access is set again from the reloaded task.
                                TaskForm.SetColumnsAccessOnCheckpointListMatrix(oForm, oTaskMain);
                                break;

                            case "SrcFollUp":
                                Items items = oForm.Items;
                                Item item = items.Item("DORBEFEN_TSK1");
                                Matrix matrix = item.Specific as Matrix;
                                // Matrix cells use the 1-based event row directly.
                                ComboBox cbType = matrix.GetCellSpecific("Type", itemEvent.Row) as ComboBox;
                                ComboBox cbFollUp = matrix.GetCellSpecific("SrcFollUp", itemEvent.Row) as ComboBox;

                                try
                                {
                                    // Converts the row's type and looks up the follow-up sources
                                    // allowed for it; the chosen value must be one of the returned
                                    // keys.
                                    if (!MaintenanceOrderTools.GetTypesFollowUpFrom(CheckpointTypeConverter.Convert(cbType.Value)).Keys.Contains(cbFollUp.Value))
                                    {
                                        // A value outside the allowed keys is replaced by
                                        // selecting H by value, and the event is stopped.
                                        cbFollUp.Select("H", BoSearchKey.psk_ByValue);
                                        SetBubbleEvent(false);
                                    }
                                }
                                finally
                                {
                                    DI.Tools.Memory.ReleaseComObject(cbFollUp, cbType, matrix, item, items);
                                }
                                break;
                        }
                    }
                }
                finally
                {
                    oForm.Freeze(false);
                    DI.Tools.Memory.ReleaseComObject(oForm);
                }
            }
        }

        /// <summary>
        /// Used by OnDataSelectionAfter, which receives only a form UID and must check the type
        /// itself.
        /// </summary>
        private static bool IsTaskForm(string formUid)
        {
            Form oForm = ConnectionHolder.Application.Forms.Item(formUid);
            try
            {
                return oForm.TypeEx == "DORBEFEN_Task";
            }
            finally
            {
                DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Items of other form types are not passed to this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Task";
        }

        /// <summary>
        /// Enables the form settings for the checklist and attachments tabs, pointing them at the
        /// matching matrix, and disables them for the inspection and remarks tabs.
        /// </summary>
        private void ChangeFolder(Form form, string itemId)
        {
            try
            {
                switch (itemId)
                {
                    case "InsTab":
                        // Each tab case freezes the form before changing settings; the finally
                        // unfreezes it for any item, including those that matched no case.
                        form.Freeze(true);
                        form.Settings.Enabled = false;
                        break;
                    case "CheckTab":
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        // On this tab the settings act on the checklist matrix DORBEFEN_TSK1.
                        form.Settings.MatrixUID = "DORBEFEN_TSK1";
                        break;
                    case "RmkTab":
                        form.Freeze(true);
                        form.Settings.Enabled = false;
                        break;
                    case "AttTab":
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        // On this tab the settings act on the attachments matrix DORBEFEN_TSK4.
                        form.Settings.MatrixUID = "DORBEFEN_TSK4";
                        break;
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
