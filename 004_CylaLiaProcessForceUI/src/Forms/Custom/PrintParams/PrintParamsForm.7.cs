/*
 * Binds the print parameters matrix to the dtPrintParams data table when the form is initialized,
 * then loads the table rows into it. Redraw stays frozen throughout, and any error is reported on
 * the status bar instead of being rethrown.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintParams
{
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
                // If the item is not a Matrix, mtx is null and the next line throws, which the
                // catch below reports.
                var mtx = form.Items.Item("mtxPrtPrms").Specific as Matrix;
                mtx.Columns.Item("colRowNo").DataBind.Bind("dtPrintParams", "colRowNo");
                mtx.Columns.Item("colPrmNme").DataBind.Bind("dtPrintParams", "colParamName");
                mtx.Columns.Item("colPrmVal").DataBind.Bind("dtPrintParams", "colParamValue");
                // This comes after all three bindings, since it copies the bound table columns
                // into the matrix rows.
                mtx.LoadFromDataSource();

            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PrtParams_FormInitError", new object[] { e.Message });
            }
            finally
            {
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
