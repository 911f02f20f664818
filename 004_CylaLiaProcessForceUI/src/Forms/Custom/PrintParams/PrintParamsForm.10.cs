/*
 * Prepares the print parameters form while it is frozen. It binds three columns of its parameter
 * matrix to the dtPrintParams data table and then fills the matrix from that table. Failures are
 * shown on the status bar instead of propagating, and the form is always thawed afterwards.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PrintParameters;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintParams
{
    [Log]
    class PrintParamsForm : AbstractFormInitializer
    {
        public PrintParamsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                // If the item is missing or is not a matrix, this lookup or the first binding
                // throws, and the catch block handles it.
                Matrix matrix = form.Items.Item("mtxPrtPrms").Specific as Matrix;

                // Matrix column IDs differ from the data table column names: colPrmNme maps to
                // colParamName and colPrmVal maps to colParamValue. Each pair must match both the
                // form and the table definitions.
                matrix.Columns.Item("colRowNo").DataBind.Bind("dtPrintParams", "colRowNo");
                matrix.Columns.Item("colPrmNme").DataBind.Bind("dtPrintParams", "colParamName");
                matrix.Columns.Item("colPrmVal").DataBind.Bind("dtPrintParams", "colParamValue");
                // Runs only after all three bindings, so the loaded rows fill every bound column.
                matrix.LoadFromDataSource();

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
