/*
 * Prepares the print parameters form by binding its parameter matrix to the dtPrintParams data
 * table and then filling the matrix rows from that table. The work runs with redraw frozen. Any
 * failure, including a missing or wrongly typed matrix item, is reported on the status bar, and
 * the form is unfrozen in the finally block.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintParams
{
    internal class PrintParamsForm : AbstractFormInitializer
    {
        public PrintParamsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                // If the item is not a Matrix, the as-cast gives null and the next line throws,
                // which the catch block reports.
                Matrix mtxPrtPrms = form.Items.Item("mtxPrtPrms").Specific as Matrix;
                // Each Bind names the data table and one of its columns. The matrix column ids do
                // not always match the table column names, so renaming either side means editing
                // both strings.
                mtxPrtPrms.Columns.Item("colRowNo").DataBind.Bind("dtPrintParams", "colRowNo");
                mtxPrtPrms.Columns.Item("colPrmNme").DataBind.Bind("dtPrintParams", "colParamName");
                mtxPrtPrms.Columns.Item("colPrmVal").DataBind.Bind("dtPrintParams", "colParamValue");
                // This must follow the binds, since it copies the bound table columns into the
                // matrix rows.
                mtxPrtPrms.LoadFromDataSource();
            }
            catch (System.Exception ex)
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
