/*
 * Fills the print parameters matrix when the form is initialized. With redraw suspended, it binds
 * three matrix columns to columns of the form's data table and then loads the table's rows into
 * the matrix. Failures are reported on the status bar rather than thrown, and the form is unfrozen
 * afterwards in all cases.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using System;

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
                // If the item is missing, or is not a matrix so the cast gives null, this line or
                // the next throws and the catch block reports it.
                SAPbouiCOM.Matrix mtx = form.Items.Item("mtxPrtPrms").Specific as SAPbouiCOM.Matrix;
                // Each binding names the data table and one of its columns, so "dtPrintParams" and
                // these columns must already exist on the form. Matrix column ids differ from
                // table column names: for example, colPrmNme is bound to colParamName.
                mtx.Columns.Item("colRowNo").DataBind.Bind("dtPrintParams", "colRowNo");
                mtx.Columns.Item("colPrmNme").DataBind.Bind("dtPrintParams", "colParamName");
                mtx.Columns.Item("colPrmVal").DataBind.Bind("dtPrintParams", "colParamValue");
                // This has to come after the three bindings, because it copies the data table's
                // current contents into the bound columns.
                mtx.LoadFromDataSource();
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PrtParams_FormInitError", ex.Message);
            }
            finally
            {
                // Running in finally keeps the form from staying frozen when binding or loading
                // throws.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Like the other nested classes below, this holds only an empty constructor.
        /// </summary>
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
