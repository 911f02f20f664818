/*
 * Prepares the employee calendar tool form when it is loaded. The form is frozen, its Employees
 * data table is reset to a single row numbered 1, and the Employees matrix columns are bound to
 * that table and filled from it. The data table step must come first, because the matrix binds to
 * the table's columns and loads whatever rows it holds at that moment. Both helpers wrap any
 * failure in a new exception that keeps the original as its inner exception. InitializeForm
 * reports that failure on the status bar and registers it, while its finally block still shows and
 * unfreezes the form.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.EmployeeCalendarTool
{
    using System;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using PostSharp = global::PostSharp;

    [LoadForm("DORBEFEN_EmpCalTool", "UI/Forms/Custom/Calendars/EmployeeCalendarTool/DORBEFEN_EmployeeCalendarToolForm.xml", new string[] { "DORBEFEN_EMCLT" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.ProcessForce)]
    [PostSharp::Patterns.Diagnostics.Log]
    internal class EmployeeCalendarToolForm : AbstractFormInitializer
    {
        #region Constructors

        public EmployeeCalendarToolForm(SAPbouiCOM.Application application) : base(application)
        {
            return;
        }

        #endregion Constructors

        #region Methods

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing suspends redraw while rows and bindings change. Every path reaches the
                // matching Freeze(false) in the finally block, so the form is not left frozen.
                form.Freeze(true);
                InitializeDataTable(form);

                InitializeMatrix(form);
            }
            catch (Exception innerEx)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { innerEx.Message });

                // This runs after the status bar message, which receives the exception text as its
                // single format argument. throwError is set to true here.
                ExceptionHandler.RegisterError(innerEx.Message, throwError: true, innerEx);
            }
            finally
            {
                // This runs on success and on failure alike, so the form appears even if the data
                // table or matrix setup threw.
                form.Visible = true;
                form.Freeze(false);
            }
            return;
        }

        private void InitializeDataTable(SAPbouiCOM.Form form)
        {
            try
            {
                // Clearing first means reinitialising never stacks extra rows. After the Add
                // below, the table holds exactly one row.
                var view = form.DataSources.DataTables.Item("Employees");
                view.Rows.Clear();

                view.Rows.Add(1);
                // Row index 0 gets the RowNo value 1, so the matrix shows one line numbered 1.
                view.SetValue("RowNo", 0, 1);
            }
            catch (Exception ex)
            {
                // The message becomes the fixed prefix followed by the caught message, and the
                // caught exception is kept as the inner exception.
                throw new Exception(string.Format("An unexpected error occurred: {0}", ex.Message), ex);
            }
            return;
        }

        private void InitializeMatrix(SAPbouiCOM.Form form)
        {
            try
            {
                // The as-cast yields null if the item is not a matrix. In that case the next line
                // throws, and the error is wrapped below.
                SAPbouiCOM.Matrix matrix = form.Items.Item("Employees").Specific as SAPbouiCOM.Matrix;

                // Each binding maps a matrix column to the column of the same name in the
                // Employees data table. The table must therefore define all six column names bound
                // here.
                matrix.Columns.Item("RowNo").DataBind.Bind("Employees", "RowNo");

                matrix.Columns.Item("IsChecked").DataBind.Bind("Employees", "IsChecked");

                matrix.Columns.Item("EmpId").DataBind.Bind("Employees", "EmpId");

                matrix.Columns.Item("FName").DataBind.Bind("Employees", "FName");

                matrix.Columns.Item("SName").DataBind.Bind("Employees", "SName");

                matrix.Columns.Item("LName").DataBind.Bind("Employees", "LName");

                // This copies the current data table rows into the matrix. Because the table was
                // just reset, the matrix shows the single row numbered 1.
                matrix.LoadFromDataSourceEx(false);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("An unexpected error occurred: {0}", ex.Message), ex);
            }
            return;
        }

        #endregion Methods

        #region Nested Types

        // This class declares no members, and the classes nested inside it are empty as well.
        internal class Controls
        {
            #region Constructors

            public Controls() { }

            #endregion Constructors

            #region Nested Types

            internal class Employees
            {
                #region Constructors

                public Employees() { }

                #endregion Constructors

                #region Nested Types

                internal class Columns
                {
                    #region Constructors

                    public Columns() { }

                    #endregion Constructors
                }

                #endregion Nested Types
            }

            #endregion Nested Types
        }

        internal class DataSources
        {
            #region Constructors

            public DataSources() { }

            #endregion Constructors

            #region Nested Types

            internal class DataTables
            {
                #region Constructors

                public DataTables() { }

                #endregion Constructors

                #region Nested Types

                internal class Employees
                {
                    #region Constructors

                    public Employees() { }

                    #endregion Constructors

                    #region Nested Types

                    internal class Columns
                    {
                        #region Constructors

                        public Columns() { }

                        #endregion Constructors
                    }

                    #endregion Nested Types
                }

                #endregion Nested Types
            }

            internal class UserDataSources
            {
                #region Constructors

                public UserDataSources() { }

                #endregion Constructors

                #region Nested Types

                internal class Header
                {
                    #region Constructors

                    public Header() { }

                    #endregion Constructors
                }

                #endregion Nested Types
            }

            #endregion Nested Types
        }

        internal class ChooseFromLists
        {
            #region Constructors

            public ChooseFromLists() { }

            #endregion Constructors
        }

        #endregion Nested Types
    }
}
