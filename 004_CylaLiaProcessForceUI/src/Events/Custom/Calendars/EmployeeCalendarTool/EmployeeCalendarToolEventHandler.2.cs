/*
 * Drives the employee calendar tool form, where a matrix of employees is bound to the "Employees"
 * data table and a calendar template is chosen through a choose-from-list. Picking a template
 * fills three user data sources. Picking employees writes rows into the table and grows it
 * whenever the last row is filled. Pressing the header of the check column toggles every row.
 * Pressing the update button validates that a template and at least one checked employee exist,
 * then passes the template code and the checked ids to EmployeeCalendarUpdater, reports the result
 * and clears all check marks. Handlers flush the matrix to the table before reading it and reload
 * the matrix after writing, so the table is the state they share.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Extensions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar.Updater;
using CylaLia.ProcessForce.API.UI;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendarTool
{
    [EnableEvent("DORBEFEN_EmpCalTool")]
    internal class EmployeeCalendarToolEventHandler : ApplicationItemEvent
    {
        public EmployeeCalendarToolEventHandler()
        {
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The link button opens the master data form for the stored template code;
                // SetBubbleEvent(false) is called even when no code is stored.
                if (itemEvent.ItemUID == "TmpCodLnk")
                {
                    string templateCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("TmpDbCode").ValueEx;
                    if (!string.IsNullOrEmpty(templateCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_CLTMP", templateCode, API.Core.ObjectTypes.oEmployeeCalendar, false);
                    SetBubbleEvent(false);
                }
                // Row 0 is the matrix column header, so pressing the header of the check column
                // toggles every row instead of one cell.
                if (itemEvent.ItemUID == "Employees" && itemEvent.ColUID == "IsChecked" && itemEvent.Row == 0)
                {
                    var form = itemEvent.CurrentForm;
                    var dataTable = form.DataSources.DataTables.Item("Employees");
                    var matrix = form.Items.Item("Employees").Specific as SAPbouiCOM.Matrix;
                    // Flushing first makes the checkbox states the user has just changed visible
                    // to GetCheckingStatus.
                    matrix.FlushToDataSource();
                    // If every row is already checked, all rows are unchecked; otherwise all are
                    // checked. For example, rows Y, N, Y give false, so all three become Y.
                    if (GetCheckingStatus(dataTable, "IsChecked"))
                    {
                        for (int i = 0; i < dataTable.Rows.Count; i++)
                        {
                            dataTable.SetValue("IsChecked", i, "N");
                        }
                    }
                    else
                    {
                        for (int i = 0; i < dataTable.Rows.Count; i++)
                        {
                            dataTable.SetValue("IsChecked", i, "Y");
                        }
                    }
                    // The matrix only shows the new values after it is reloaded from the table.
                    matrix.LoadFromDataSourceEx(false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ValidateData shows its own status message on failure, so a failed check ends
                // here silently.
                if (itemEvent.ItemUID == "UpdateBtn" && ValidateData(FormUID))
                {
                    var form = itemEvent.CurrentForm;
                    var templateCode = form.DataSources.UserDataSources.Item("TmpDbCode").ValueEx;
                    try
                    {
                        // The form is frozen during the update and unfrozen in the finally block,
                        // even when the updater throws.
                        form.Freeze(true);
                        // templateCode is the internal Code from TmpDbCode, not the displayed
                        // template code. The list holds only the checked rows with positive ids.
                        var employeeCalendarUpdater = new EmployeeCalendarUpdater(string.Empty, templateCode, GetEmployees(FormUID));
                        if (employeeCalendarUpdater.Update())
                            StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarTool_UpdateHasFinished");
                        else
                            StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarTool_UpdateHasFailedError", employeeCalendarUpdater.ErrorMessage);

                        // Check marks are cleared after both success and reported failure. If
                        // Update throws, this step is skipped and the marks stay set.
                        var RawDataTable = form.DataSources.DataTables.Item("Employees");
                        for (int i = 0; i < RawDataTable.Rows.Count; i++)
                        {
                            RawDataTable.SetValue("IsChecked", i, "N");
                        }
                        (form.Items.Item("Employees").Specific as SAPbouiCOM.Matrix).LoadFromDataSourceEx(false);
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the update are only shown on the status bar and are not
                        // passed to ExceptionHandler, unlike those caught by the outer catch.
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

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "Employees" && itemEvent.ColUID == "EmpId")
            {
                var rawDataTable = form.DataSources.DataTables.Item("Employees");
                var matrix = form.Items.Item("Employees").Specific as SAPbouiCOM.Matrix;
                matrix.FlushToDataSource();
                var column = matrix.Columns.Item("EmpId");
                // Matrix rows are 1-based, so a row equal to the table's row count is the last
                // row. With 3 table rows, clicking the picker in row 3 uses CFL_EmployeeMulti,
                // while rows 1 and 2 use CFL_Employee.
                if (itemEvent.Row == rawDataTable.Rows.Count)
                {
                    column.ChooseFromListUID = "CFL_EmployeeMulti";
                }
                else
                {
                    column.ChooseFromListUID = "CFL_Employee";
                }
                // Both lists return the empID field for the column.
                column.ChooseFromListAlias = "empID";
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var oCFL_Event = itemEvent.CFL_Event;
            // Cancelled or empty selections change nothing.
            if (oCFL_Event != null && oCFL_Event.SelectedObjects != null && oCFL_Event.SelectedObjects.Rows.Count > 0)
            {
                try
                {
                    if (oCFL_Event.ChooseFromListUID == "CFL_CalendarTemplate")
                    {
                        var templateCodeDataSource = form.DataSources.UserDataSources.Item("TmpDbCode");
                        // The template's Code goes to TmpDbCode, which the link button and the
                        // update read. U_TemplateCode and U_TemplateName go to TmpCode and
                        // TmpName.
                        templateCodeDataSource.ValueEx = oCFL_Event.SelectedObjects.GetValue("Code", 0);
                        var templateIDDataSource = form.DataSources.UserDataSources.Item("TmpCode");
                        templateIDDataSource.ValueEx = oCFL_Event.SelectedObjects.GetValue("U_TemplateCode", 0);
                        var templateNameDataSource = form.DataSources.UserDataSources.Item("TmpName");
                        templateNameDataSource.ValueEx = oCFL_Event.SelectedObjects.GetValue("U_TemplateName", 0);
                    }
                    else if (oCFL_Event.ChooseFromListUID == "CFL_Employee" || oCFL_Event.ChooseFromListUID == "CFL_EmployeeMulti")
                    {
                        var matrix = form.Items.Item("Employees").Specific as SAPbouiCOM.Matrix;
                        matrix.FlushToDataSource();
                        var dataTable = form.DataSources.DataTables.Item("Employees");
                        // Selection j is written to table index Row - 1 + j, converting the
                        // 1-based matrix row to the 0-based table, so several picks fill
                        // consecutive rows starting at the clicked row.
                        for (int j = 0; j < oCFL_Event.SelectedObjects.Rows.Count; j++)
                        {
                            dataTable.SetValue("IsChecked", itemEvent.Row - 1 + j, "Y");
                            dataTable.SetValue("EmpId", itemEvent.Row - 1 + j, oCFL_Event.SelectedObjects.GetValue("empID", j));
                            dataTable.SetValue("FName", itemEvent.Row - 1 + j, oCFL_Event.SelectedObjects.GetValue("firstName", j));
                            dataTable.SetValue("SName", itemEvent.Row - 1 + j, oCFL_Event.SelectedObjects.GetValue("middleName", j));
                            dataTable.SetValue("LName", itemEvent.Row - 1 + j, oCFL_Event.SelectedObjects.GetValue("lastName", j));
                            // When the written row is the table's last row, one row is appended
                            // and numbered, so an empty row always stays at the end. With 3 rows,
                            // a click in row 3 and two picks: j=0 writes index 2 and adds index 3
                            // with RowNo 4; j=1 writes index 3 and adds index 4 with RowNo 5.
                            if (itemEvent.Row + j == dataTable.Rows.Count)
                            {
                                dataTable.Rows.Add(1);
                                dataTable.SetValue("RowNo", itemEvent.Row + j, itemEvent.Row + 1 + j);
                            }
                        }
                        matrix.LoadFromDataSourceEx(false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage(ex.Message);
                }
            }
        }

        /// <summary>
        /// Every handler in this class runs only for forms of this type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_EmpCalTool";
        }

        /// <summary>
        /// Returns the EmpId of each row whose IsChecked is "Y" and whose id is above zero, in
        /// table order. The same id checked in two rows appears twice. A form of another type
        /// yields an empty list.
        /// </summary>
        private List<int> GetEmployees(String formUid)
        {
            var form = ConnectionHolder.Application.Forms.Item(formUid);
            if (form.TypeEx != "DORBEFEN_EmpCalTool")
                return new List<int>();
            var matrix = form.Items.Item("Employees").Specific as SAPbouiCOM.Matrix;
            matrix.FlushToDataSource();
            var dataTable = form.DataSources.DataTables.Item("Employees");
            var employees = new List<int>();
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                bool isChecked = dataTable.GetValue("IsChecked", i) == "Y";
                if (isChecked)
                {
                    int empId = Convert.ToInt32(dataTable.GetValue("EmpId", i));
                    if (empId > 0)
                    {
                        employees.Add(empId);
                    }
                }
            }
            return employees;
        }

        /// <summary>
        /// Counts rows by the same rule as GetEmployees, so passing validation means the list
        /// handed to the updater is not empty. Each failure shows a message, calls
        /// SetBubbleEvent(false) and returns false.
        /// </summary>
        private bool ValidateData(String formUid)
        {
            var form = ConnectionHolder.Application.Forms.Item(formUid);
            if (form.TypeEx != "DORBEFEN_EmpCalTool")
                return false;
            // A missing template is reported before the employee rows are examined.
            if (string.IsNullOrEmpty(form.DataSources.UserDataSources.Item("TmpDbCode").ValueEx))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarTool_NoTemplateIsSelectedError");
                SetBubbleEvent(false);
                return false;
            }
            var matrix = form.Items.Item("Employees").Specific as SAPbouiCOM.Matrix;
            matrix.FlushToDataSource();
            var dataTable = form.DataSources.DataTables.Item("Employees");
            int count = 0;
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                bool isChecked = dataTable.GetValue("IsChecked", i) == "Y";
                if (isChecked)
                {
                    if (Convert.ToInt32(dataTable.GetValue("EmpId", i)) > 0)
                    {
                        count += 1;
                    }
                }
            }
            if (count == 0)
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarTool_NoEmployeesAreSelectedError");
                SetBubbleEvent(false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false as soon as a row has an empty or "N" value, so any other value counts as
        /// checked. An empty table returns true, and the header toggle then takes the uncheck
        /// branch over no rows.
        /// </summary>
        private bool GetCheckingStatus(SAPbouiCOM.DataTable data, string checkingColumn)
        {
            bool status = true;
            for (int i = 0; i < data.Rows.Count; i++)
            {
                string value = data.GetValue(checkingColumn, i).ToString();
                if (string.IsNullOrEmpty(value) || value == "N")
                {
                    status = false;
                    break;
                }
            }
            return status;
        }
    }
}
