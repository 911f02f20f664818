/*
 * Binds the print parameters matrix to its data table when the form opens. Three matrix columns
 * are bound to columns of the dtPrintParams data table, and then the matrix is filled from that
 * table. All of this runs while the form is frozen. Any error is shown on the status bar rather
 * than passed to the caller, and the form is unfrozen in every case.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintParams
{
    internal class PrintParamsForm : AbstractFormInitializer
    {
        #region Constructors
        public PrintParamsForm(Application application)
             : base(application)
        {
        }
        #endregion Constructors

        #region Methods
        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                // The as cast gives null if the item is not a matrix; the Columns access that
                // follows then throws, and the catch below reports it.
                Matrix mtxPPs = (form.Items.Item("mtxPrtPrms").Specific as Matrix);

                // Matrix column IDs differ from the data table's column names (colPrmNme maps to
                // colParamName), so each pair must be kept in step with the form and the table.
                mtxPPs.Columns.Item("colRowNo").DataBind.Bind("dtPrintParams", "colRowNo");
                mtxPPs.Columns.Item("colPrmNme").DataBind.Bind("dtPrintParams", "colParamName");
                mtxPPs.Columns.Item("colPrmVal").DataBind.Bind("dtPrintParams", "colParamValue");

                // Binding alone shows no rows; this copies the table's current rows into the
                // matrix, so it has to run after all three binds.
                mtxPPs.LoadFromDataSource();
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PrtParams_FormInitError", e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        #endregion Methods

        #region Helpers
        internal class Controls
        {
        }
        internal class DataSources
        {
            internal class DataTables { }
            internal class UserDataSources { }
            internal class DbDataSources { }
        }
        internal class ChooseFromLists
        {
        }
        #endregion Helpers
    }
}
