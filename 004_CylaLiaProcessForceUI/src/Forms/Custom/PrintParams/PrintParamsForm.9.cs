/*
 * Sets up the print parameters form by binding the three columns of its mtxPrtPrms matrix to
 * columns of the dtPrintParams data table, then filling the matrix from that table. The whole
 * setup runs with the form frozen. Any exception becomes a status bar error rather than
 * propagating. The nested classes declare nothing beyond empty constructors.
 */
using System;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.InventoryGenExit;
using CylaLia.Core.UI;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintParams
{
    internal class PrintParamsForm : AbstractFormInitializer
    {
        [Log]
        public PrintParamsForm(Application application) : base(application)
        {
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                // If the item is not a Matrix, the as-cast gives null and the next line throws,
                // which the catch below turns into a status bar message.
                Matrix matrix = form.Items.Item("mtxPrtPrms").Specific as Matrix;
                // Matrix column IDs differ from the data table column names; for example,
                // colPrmNme binds to colParamName. LoadFromDataSource reads through these
                // bindings, so they are set first.
                matrix.Columns.Item("colRowNo").DataBind.Bind("dtPrintParams", "colRowNo");
                matrix.Columns.Item("colPrmNme").DataBind.Bind("dtPrintParams", "colParamName");
                matrix.Columns.Item("colPrmVal").DataBind.Bind("dtPrintParams", "colParamValue");
                // Copies the current rows of dtPrintParams into the matrix display.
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
