/*
 * Binds the three columns of the print parameter matrix to columns of the dtPrintParams data table
 * and fills the matrix from that table. The form is frozen during setup, and any error is shown on
 * the status bar instead of being thrown.
 */
using System;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintParams
{
    internal class PrintParamsForm : AbstractFormInitializer
    {
        public PrintParamsForm(SAPbouiCOM.Application application) : base(application)
        {

        }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);  
                // A missing item, or one that is not a matrix, makes this or the next line throw,
                // and the catch below reports it.
                var matrix = (form.Items.Item("mtxPrtPrms").Specific as SAPbouiCOM.Matrix);
                // The data table must already define each named column, or the binding fails.
                matrix.Columns.Item("colRowNo").DataBind.Bind("dtPrintParams", "colRowNo");
                matrix.Columns.Item("colPrmNme").DataBind.Bind("dtPrintParams", "colParamName");
                matrix.Columns.Item("colPrmVal").DataBind.Bind("dtPrintParams", "colParamValue");
                // Must come after all three bindings. It copies the table's current rows into the
                // matrix, so an empty table gives an empty matrix.
                matrix.LoadFromDataSource();
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_PrtParams_FormInitError", ex.Message);
            }
            finally
            {
                // Always unfreezes, even when binding failed.
                form.Freeze(false);
            }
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
