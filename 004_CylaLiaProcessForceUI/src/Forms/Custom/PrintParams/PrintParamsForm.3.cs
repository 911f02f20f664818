/*
 * Binds the print parameters matrix to the form's dtPrintParams data table and fills it, keeping
 * the form frozen during the work. Errors are caught and reported on the status bar with a message
 * key and the exception text, so initialization does not throw to the caller.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintParams
{
    class PrintParamsForm : AbstractFormInitializer
    {
        public PrintParamsForm(Application application) : base(application)
        {
        }

        [Log(AttributePriority = 1)]
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                // If the item is not a matrix, the as cast gives null and the next line throws,
                // which the catch block reports.
                SAPbouiCOM.Matrix mtxList = form.Items.Item("mtxPrtPrms").Specific as SAPbouiCOM.Matrix;
                // Matrix column ids differ from the data table column names they bind to; for
                // example, colPrmNme reads colParamName.
                mtxList.Columns.Item("colRowNo").DataBind.Bind("dtPrintParams", "colRowNo");
                mtxList.Columns.Item("colPrmNme").DataBind.Bind("dtPrintParams", "colParamName");
                mtxList.Columns.Item("colPrmVal").DataBind.Bind("dtPrintParams", "colParamValue");

                // This must follow the binds, because it copies the data table rows into the bound
                // columns.
                mtxList.LoadFromDataSource();
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PrtParams_FormInitError", ex.Message);
            }
            finally
            {
                // This runs even after an error, so the form is never left frozen.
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
