/*
 * Sets up the print parameters form by binding three columns of its mtxPrtPrms matrix to columns
 * of the dtPrintParams data table and then filling the matrix from that table. The work runs with
 * the form frozen, and finally always unfreezes it. Any exception, including a missing item,
 * column or table, is shown on the status bar under the DORBEFEN_PrtParams_FormInitError key and
 * is not passed on to the caller.
 */
using System;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using DataColumn = System.Data.DataColumn;
using DataTable = System.Data.DataTable;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintParams
{
    class PrintParamsForm : AbstractFormInitializer
    {
        #region Constructors


        public PrintParamsForm(Application application) : base(application)
        {
        }

        #endregion

        #region Methods
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                // The cast uses as, so if item mtxPrtPrms is not a matrix the variable is null.
                // The next line then throws, and the catch below reports it.
                Matrix mtxPrintParams = form.Items.Item("mtxPrtPrms").Specific as Matrix;
                // The matrix column UIDs differ from the data-table column names, for example
                // colPrmNme binds to colParamName and colPrmVal to colParamValue. Renaming either
                // side means changing these pairs.
                mtxPrintParams.Columns.Item("colRowNo").DataBind.Bind("dtPrintParams", "colRowNo");
                mtxPrintParams.Columns.Item("colPrmNme").DataBind.Bind("dtPrintParams", "colParamName");
                mtxPrintParams.Columns.Item("colPrmVal").DataBind.Bind("dtPrintParams", "colParamValue");
                // This runs after all three bindings, so every column has a data source when the
                // rows are copied from dtPrintParams into the matrix.
                mtxPrintParams.LoadFromDataSource();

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
        #endregion

        #region Form Objects

        /// <summary>
        /// Class with Controls UIDs
        /// </summary>
        internal class Controls
        {
            #region Constructors

            public Controls()
            { }

            #endregion
        }

        /// <summary>
        /// Class with DataSources UIDs
        /// </summary>
        internal class DataSources
        {
            #region Constructors

            public DataSources()
            { }

            #endregion
            /// <summary>
            /// Data Tables UIDs
            /// </summary>
            internal class DataTables
            {
                #region Constructors

                public DataTables()
                { }

                #endregion

            }
            /// <summary>
            /// DBDataSources UIDs
            /// </summary>
            internal class DbDataSources
            {
                #region Constructors

                public DbDataSources()
                { }

                #endregion

            }

            /// <summary>
            /// Data UserDataSources UIDs
            /// </summary>
            internal class UserDataSources
            {
                #region Constructors

                public UserDataSources()
                { }

                #endregion

            }
        }

        /// <summary>
        /// Class with ChooseFromLists UIDs
        /// </summary>
        internal class ChooseFromLists
        {
            #region Constructors

            public ChooseFromLists()
            { }

            #endregion
        }

        #endregion
    }
}
