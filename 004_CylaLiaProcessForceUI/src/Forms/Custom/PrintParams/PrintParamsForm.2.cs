/*
 * Sets up the print parameters form when it opens. It binds the three columns of the matrix item
 * mtxPrtPrms to columns of the data table dtPrintParams, then fills the matrix from that table.
 * The form is frozen around this work. Errors are reported on the status bar instead of being
 * thrown, and the form is unfrozen in the finally block.
 */
using System;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintParams
{
    class PrintParamsForm:AbstractFormInitializer
    {
        public PrintParamsForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                //Freezes the form to enhance its load-time. 
                form.Freeze(true);

                // Looks up the matrix by item ID. If the item is missing, the lookup throws; if it
                // is not a matrix, the cast yields null and the next line throws. Either way the
                // catch reports it.
                SAPbouiCOM.Matrix matrix = form.Items.Item("mtxPrtPrms").Specific as SAPbouiCOM.Matrix;
                // Each Bind maps a matrix column ID to a column of dtPrintParams. The two names
                // can differ; for example, colPrmNme shows colParamName.
                matrix.Columns.Item("colRowNo").DataBind.Bind("dtPrintParams", "colRowNo");
                matrix.Columns.Item("colPrmNme").DataBind.Bind("dtPrintParams", "colParamName");
                matrix.Columns.Item("colPrmVal").DataBind.Bind("dtPrintParams", "colParamValue");
                // Must follow the three binds, because it fills the matrix through the bindings
                // that exist at the time of the call.
                matrix.LoadFromDataSource();
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the form may open with an unbound or empty
                // matrix.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PrtParams_FormInitError",ex.Message);
            }
            finally
            {
                // Unfreezes the form on every path, including after a binding error.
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
