/*
 * Binds the print parameters matrix when the form is initialized. The row number, parameter name
 * and parameter value columns are bound to columns of the dtPrintParams data table, and then the
 * matrix is filled from that table. The form stays frozen during binding and is unfrozen in
 * finally, and any failure is reported on the status bar.
 */
using System;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintParams
{
    class PrintParamsForm : AbstractFormInitializer
    {
        #region IFormSAPEvents Members

        public PrintParamsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // If the item is not a Matrix, the 'as' cast gives null, and the next line throws
                // into the catch below.
                Matrix mtxPrtPrms = form.Items.Item("mtxPrtPrms").Specific as Matrix;
                // The matrix column IDs differ from the table's column names, for example
                // colPrmNme is bound to colParamName, so each pair must match the table's layout.
                mtxPrtPrms.Columns.Item("colRowNo").DataBind.Bind("dtPrintParams", "colRowNo");
                mtxPrtPrms.Columns.Item("colPrmNme").DataBind.Bind("dtPrintParams", "colParamName");
                mtxPrtPrms.Columns.Item("colPrmVal").DataBind.Bind("dtPrintParams", "colParamValue");
                // This must come after binding, because it copies the table's current rows into
                // the bound columns; rows added to the table later need another load.
                mtxPrtPrms.LoadFromDataSource();
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PrtParams_FormInitError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        #endregion

        internal class Controls
        {
            public Controls()
            {
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class DataTables
            {
                public DataTables()
                {
                }
            }

            internal class DbDataSources
            {
                public DbDataSources()
                {
                }
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
