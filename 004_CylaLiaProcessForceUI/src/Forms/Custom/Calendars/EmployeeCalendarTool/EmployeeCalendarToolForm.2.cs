/*
 * Prepares an employee calendar tool form while it is frozen. The "Employees" data table is reset
 * to a single row, six matrix columns are bound to same-named columns of that table, and the
 * matrix is loaded from it. The table must be filled before LoadFromDataSourceEx runs, because
 * that call copies the table's current rows into the matrix. Both helpers wrap their errors and
 * rethrow them. InitializeForm catches them, shows and registers them, and its finally block still
 * shows and unfreezes the form.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.EmployeeCalendarTool
{
    [LoadForm(
    FormXml: @"UI/Forms/Custom/Calendars/EmployeeCalendarTool/DORBEFEN_EmployeeCalendarToolForm.xml",
    FormTypesStr: new[] { "DORBEFEN_EMCLT"},
        RequiredLicense:RequiredLicenceType.ResourceCalendar
    )]
    internal class EmployeeCalendarToolForm : AbstractFormInitializer
    {
        public EmployeeCalendarToolForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);               
                InitializeDataTable(form);
                InitializeMatrix(form);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        private void InitializeDataTable(Form form)
        {
            try
            {
                var dtEmployees = form.DataSources.DataTables.Item("Employees");
                // Clear followed by Add(1) leaves exactly one row, at index 0. SetValue then
                // writes 1 into that row's RowNo, so the matrix opens with one line numbered 1.
                dtEmployees.Rows.Clear();
                dtEmployees.Rows.Add(1);
                dtEmployees.SetValue("RowNo", 0, 1);
            }
            catch (Exception e)
            {
                // The original exception is kept as the inner exception, and InitializeForm
                // reports its message.
                throw new Exception($"An unexpected error occurred: {e.Message}", e);
            }
        }

        private void InitializeMatrix(Form form)
        {
            try
            {
                var matEmployees = form.Items.Item("Employees").Specific as Matrix;
                // Each Bind names the data table "Employees" and a column of the same name as the
                // matrix column. Renaming either side in the XML layout breaks the binding.
                matEmployees.Columns.Item("RowNo").DataBind.Bind("Employees", "RowNo");
                matEmployees.Columns.Item("IsChecked").DataBind.Bind("Employees", "IsChecked");
                matEmployees.Columns.Item("EmpId").DataBind.Bind("Employees", "EmpId");
                matEmployees.Columns.Item("FName").DataBind.Bind("Employees", "FName");
                matEmployees.Columns.Item("SName").DataBind.Bind("Employees", "SName");
                matEmployees.Columns.Item("LName").DataBind.Bind("Employees", "LName");

                // This copies the one prepared table row into the matrix.
                matEmployees.LoadFromDataSourceEx();
            }
            catch (Exception e)
            {
                throw new Exception($"An unexpected error occurred: {e.Message}", e);
            }
        }

        #region Static Types

        internal class Controls
        {
            internal class Employees
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            #region Classes

            internal class DataTables
            {
                internal class Employees
                {

                    #region Classes

                    internal class Columns
                    {
                    }

                    #endregion
                }
            }

            internal class UserDataSources
            {
                internal class Header
                {
                }

            #endregion
            }
        }

        internal class ChooseFromLists
        {
        }



        #endregion
    }
}
