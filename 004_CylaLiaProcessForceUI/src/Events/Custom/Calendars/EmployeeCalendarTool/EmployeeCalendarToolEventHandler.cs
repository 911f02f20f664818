/*
 * Handles item events for the employee calendar tool form, where the user picks a calendar
 * template and a list of employees in the "Employees" matrix, then presses an update button to
 * apply the template to the checked employees. Choosing a template fills three user data sources,
 * and choosing employees writes rows into the "Employees" data table, growing it when the last row
 * is filled. Each handler flushes the matrix into the data table before reading it and reloads the
 * matrix after writing, so the grid and the table stay in step. Errors are registered and shown in
 * the status bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar.Updater;
using CylaLia.Core.Exceptions;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendarTool
{
    /// <summary>
    /// The same form type string is compared in HandleEvent, GetEmployees and ValidateData, so a
    /// change here must be made in all four places.
    /// </summary>
    [EnableEvent("DORBEFEN_EmpCalTool")]
    class EmployeeCalendarToolEventHandler : ApplicationItemEvent
    {

        public EmployeeCalendarToolEventHandler()
        {

        }

        /// <summary>
        /// Two cases are handled here: the template link item opens the template's master data
        /// form, and a press on the IsChecked column header (Row 0) toggles the check mark of every
        /// employee row.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "TmpCodLnk")
                {
                    string calendarTemplateCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("TmpDbCode").ValueEx;
                    if (!string.IsNullOrEmpty(calendarTemplateCode))
                    {
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_CLTMP", calendarTemplateCode);
                    }
                    // Bubbling is stopped even when no template code is set, so the item's default
                    // behaviour never runs for this link.
                    SetBubbleEvent(false);
                }
                else if (itemEvent.ItemUID == "Employees" && itemEvent.ColUID == "IsChecked" && itemEvent.Row == 0)
                {
                    Form form = itemEvent.CurrentForm;
                    DataTable data = form.DataSources.DataTables.Item("Employees");
                    Matrix matrix = (Matrix)form.Items.Item("Employees").Specific;
                    // Flushing first lets GetCheckingStatus see check boxes the user has just
                    // changed in the grid.
                    matrix.FlushToDataSource();
                    // If every row is already checked, all are unchecked; otherwise all are
                    // checked. For example, rows Y,N,Y become Y,Y,Y, and Y,Y,Y become N,N,N.
                    if (GetCheckingStatus(data, "IsChecked"))
                    {
                        for (int i = 0; i < data.Rows.Count; i++)
                        {
                            data.SetValue("IsChecked", i, "N");
                        }
                    }
                    else
                    {

                        for (int i = 0; i < data.Rows.Count; i++)
                        {
                            data.SetValue("IsChecked", i, "Y");
                        }
                    }
                    // The grid only shows the new values after it is reloaded from the table.
                    matrix.LoadFromDataSourceEx();
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
        }




        /// <summary>
        /// The update runs only for UpdateBtn and only after ValidateData has confirmed a template
        /// and at least one checked employee.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "UpdateBtn" && ValidateData(FormUID))
                {
                    Form form = itemEvent.CurrentForm;
                    string calendarTemplateCode = form.DataSources.UserDataSources.Item("TmpDbCode").ValueEx;
                    try
                    {
                        // The form is frozen while the updater runs, and the finally block
                        // unfreezes it even if the update throws.
                        form.Freeze(true);
                        // The employee list holds the ids of checked rows with a positive EmpId,
                        // in row order.
                        EmployeeCalendarUpdater updater = new EmployeeCalendarUpdater(string.Empty, calendarTemplateCode, GetEmployees(FormUID));
                        if (updater.Update())
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarTool_UpdateHasFinished");
                        }
                        else
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarTool_UpdateHasFailedError", updater.ErrorMessage);
                        }
                        // Check marks are cleared whether Update returned true or false, but not
                        // when an exception was thrown, because control then jumps to the catch
                        // block.
                        DataTable data = form.DataSources.DataTables.Item("Employees");
                        for (int i = 0; i < data.Rows.Count; i++)
                        {
                            data.SetValue("IsChecked", i, "N");
                        }
                        ((Matrix)form.Items.Item("Employees").Specific).LoadFromDataSourceEx();
                    }
                    catch (Exception ex)
                    {
                        // This inner catch only shows a status message; unlike the outer catch, it
                        // does not register the error.
                        StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarTool_UpdateHasFailedException", ex.Message);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Before the picker opens, this sets which choose-from-list the EmpId column uses: the row
        /// whose number equals the table's row count, which is the last row, gets
        /// CFL_EmployeeMulti, and every other row gets CFL_Employee.
        /// </summary>
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "Employees" && itemEvent.ColUID == "EmpId")
            {
                DataTable tbl = form.DataSources.DataTables.Item("Employees");
                Matrix matrix = (Matrix)form.Items.Item("Employees").Specific;
                matrix.FlushToDataSource();
                Column col = matrix.Columns.Item("EmpId");
                // Matrix rows are numbered from 1, so with a 3-row table, Row 3 is the last row.
                if (itemEvent.Row == tbl.Rows.Count)
                {
                    col.ChooseFromListUID = "CFL_EmployeeMulti";
                }
                else
                {
                    col.ChooseFromListUID = "CFL_Employee";
                }
                col.ChooseFromListAlias = "empID";
            }
        }
        /// <summary>
        /// Fills the form from the choose-from-list selection. Template choices set the code,
        /// template code and name sources. Employee choices are written starting at the row the
        /// picker was opened on.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                SAPbouiCOM.IChooseFromListEvent CFL_Event = itemEvent.CFL_Event;
                // A cancelled or empty selection leaves the form unchanged.
                if (CFL_Event != null && CFL_Event.SelectedObjects != null && CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    try
                    {
                        if (CFL_Event.ChooseFromListUID == "CFL_CalendarTemplate")
                        {
                            form.DataSources.UserDataSources.Item("TmpDbCode").ValueEx = CFL_Event.SelectedObjects.GetValue("Code", 0);
                            form.DataSources.UserDataSources.Item("TmpCode").ValueEx = CFL_Event.SelectedObjects.GetValue("U_TemplateCode", 0);
                            form.DataSources.UserDataSources.Item("TmpName").ValueEx = CFL_Event.SelectedObjects.GetValue("U_TemplateName", 0);

                        }
                        else if (CFL_Event.ChooseFromListUID == "CFL_Employee" || CFL_Event.ChooseFromListUID == "CFL_EmployeeMulti")
                        {
                            Matrix matrix = (Matrix)form.Items.Item("Employees").Specific;
                            matrix.FlushToDataSource();
                            DataTable data = form.DataSources.DataTables.Item("Employees");
                            for (int i = 0; i < CFL_Event.SelectedObjects.Rows.Count; i++)
                            {
                                // Row is 1-based and the data table is 0-based, hence the -1.
                                // Example: picking two employees on row 3 of a 3-row table writes
                                // index 2. Then Row+i=3 equals the count, so a row is added with
                                // RowNo 4. Next, index 3 is written, Row+i=4 equals the new count,
                                // and another row is added with RowNo 5.
                                data.SetValue("IsChecked", itemEvent.Row - 1 + i, "Y");
                                data.SetValue("EmpId", itemEvent.Row - 1 + i, CFL_Event.SelectedObjects.GetValue("empID", i));
                                data.SetValue("FName", itemEvent.Row - 1 + i, CFL_Event.SelectedObjects.GetValue("firstName", i));
                                data.SetValue("SName", itemEvent.Row - 1 + i, CFL_Event.SelectedObjects.GetValue("middleName", i));
                                data.SetValue("LName", itemEvent.Row - 1 + i, CFL_Event.SelectedObjects.GetValue("lastName", i));
                                // A row is added only when the write hit the table's last row, so
                                // picking several employees on a middle row overwrites the rows
                                // after it instead of inserting.
                                if (itemEvent.Row + i == data.Rows.Count)
                                {
                                    data.Rows.Add(1);
                                    data.SetValue("RowNo", itemEvent.Row + i, itemEvent.Row + 1 + i);
                                }
                            }
                            matrix.LoadFromDataSourceEx();
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        StatusBarTools.DisplayErrorMessage(ex.Message);
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Only events from forms of this type are passed to the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_EmpCalTool";
        }


        /// <summary>
        /// Returns the ids of rows whose IsChecked is "Y" and whose EmpId is positive, or an empty
        /// list for any other form type. An employee checked on two rows appears twice.
        /// </summary>
        private List<int> GetEmployees(string formUid)
        {
            Form form = ConnectionHolder.Application.Forms.Item(formUid);
            if (form.TypeEx != "DORBEFEN_EmpCalTool")
            {
                return new List<int>();
            }
            Matrix matrix = ((Matrix)form.Items.Item("Employees").Specific);
            matrix.FlushToDataSource();
            DataTable data = form.DataSources.DataTables.Item("Employees");
            List<int> list = new List<int>();
            for (int i = 0; i < data.Rows.Count; i++)
            {
                if (data.GetValue("IsChecked", i) == "Y")
                {
                    int empId = Convert.ToInt32(data.GetValue("EmpId", i));
                    if (empId > 0)
                    {
                        list.Add(empId);
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// Applies the same row test as GetEmployees, but only counts. It returns false, after a
        /// status message and stopping the event, when no template is chosen or no row passes.
        /// </summary>
        private bool ValidateData(string formUid)
        {
            Form form = ConnectionHolder.Application.Forms.Item(formUid);
            if (form.TypeEx != "DORBEFEN_EmpCalTool")
            {
                return false;
            }
            if (string.IsNullOrEmpty(form.DataSources.UserDataSources.Item("TmpDbCode").ValueEx))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarTool_NoTemplateIsSelectedError");
                SetBubbleEvent(false);
                return false;
            }
            Matrix matrix = ((Matrix)form.Items.Item("Employees").Specific);
            matrix.FlushToDataSource();
            DataTable data = form.DataSources.DataTables.Item("Employees");
            int counter = 0;
            for (int i = 0; i < data.Rows.Count; i++)
            {
                if (data.GetValue("IsChecked", i) == "Y")
                {
                    int empId = Convert.ToInt32(data.GetValue("EmpId", i));
                    if (empId > 0)
                    {
                        counter++;
                    }
                }
            }
            // A table where every checked row has an EmpId of zero or less counts as no selection.
            if (counter == 0)
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarTool_NoEmployeesAreSelectedError");
                SetBubbleEvent(false);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Returns false at the first row whose value is empty or "N", and true only if no such row
        /// exists, which includes an empty table.
        /// </summary>
        private bool GetCheckingStatus(DataTable data, string checkingColumn)
        {
            bool status = true;
            for (int i = 0; i < data.Rows.Count; i++)
            {
                string isChecked = data.GetValue(checkingColumn, i).ToString();
                if (String.IsNullOrEmpty(isChecked) || isChecked == "N")
                {
                    status = false;
                    break;
                }
            }
            return status;
        }
    }
}
