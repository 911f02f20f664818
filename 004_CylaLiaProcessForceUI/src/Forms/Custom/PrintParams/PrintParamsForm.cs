/*
 * Binds the print parameters matrix to the dtPrintParams data table when the form opens. The
 * matrix's row number, parameter name and parameter value columns are mapped to table columns, and
 * the matrix is then filled from that table. Setup runs while the form is frozen, and the unfreeze
 * is in finally. A failure, such as a missing item or column, shows a status bar error instead.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintParams
{
    class PrintParamsForm : AbstractFormInitializer
    {
        public PrintParamsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                // The as cast gives null if the item is not a matrix, so the next line would throw
                // and end in the catch.
                var mtxPrtPrms = form.Items.Item("mtxPrtPrms").Specific as SAPbouiCOM.Matrix;
                mtxPrtPrms.Columns.Item("colRowNo").DataBind.Bind("dtPrintParams", "colRowNo");
                mtxPrtPrms.Columns.Item("colPrmNme").DataBind.Bind("dtPrintParams", "colParamName");
                mtxPrtPrms.Columns.Item("colPrmVal").DataBind.Bind("dtPrintParams", "colParamValue");

                // The column bindings above must be in place before this call, which copies the
                // table's current rows into the matrix.
                mtxPrtPrms.LoadFromDataSource();
            }
            catch (Exception ex) { StatusBarTools.DisplayErrorMessage("DORBEFEN_PrtParams_FormInitError", ex.Message); }
            finally { form.Freeze(false); }
        }

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class DataTables
            {
            }

            internal class DbDataSources
            {
            }

            internal class UserDataSources
            {
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
