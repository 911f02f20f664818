/*
 * Prepares the print parameters form. With the form frozen, it binds the three columns of the
 * matrix mtxPrtPrms to columns of the data table dtPrintParams, then fills the matrix rows from
 * that table. Errors are reported on the status bar and not rethrown, and the form is unfrozen in
 * every case.
 */
using System;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintParams
{
    class PrintParamsForm : AbstractFormInitializer
    {
        public PrintParamsForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                SAPbouiCOM.Matrix mtxPrtPrms = form.Items.Item("mtxPrtPrms").Specific as SAPbouiCOM.Matrix;
                // Matrix column IDs differ from the data table column names they bind to; for
                // example, colPrmNme takes its values from colParamName.
                mtxPrtPrms.Columns.Item("colRowNo").DataBind.Bind("dtPrintParams", "colRowNo");
                mtxPrtPrms.Columns.Item("colPrmNme").DataBind.Bind("dtPrintParams", "colParamName");
                mtxPrtPrms.Columns.Item("colPrmVal").DataBind.Bind("dtPrintParams", "colParamValue");
                // This runs last so that all three bindings are in place; it copies the current
                // dtPrintParams rows into the matrix.
                mtxPrtPrms.LoadFromDataSource();
            }
            catch (Exception iEx)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PrtParams_FormInitError", iEx.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            internal Controls()
            {
            }
        }

        internal class DataSources
        {
            internal DataSources()
            {
            }

            internal class DataTables
            {
                internal DataTables()
                {
                }
            }

            internal class DbDataSources
            {
                internal DbDataSources()
                {
                }
            }

            internal class UserDataSources
            {
                internal UserDataSources()
                {
                }
            }
        }

        internal class ChooseFromLists
        {
            internal ChooseFromLists()
            {
            }
        }
    }
}
