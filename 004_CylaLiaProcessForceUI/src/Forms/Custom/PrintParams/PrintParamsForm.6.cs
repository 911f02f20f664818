/*
 * When the form opens, its print parameters matrix is bound to the dtPrintParams data table and
 * filled from it. Three matrix columns, for row number, parameter name and parameter value, are
 * each bound to a column of that table. Only after all three bindings are set does
 * LoadFromDataSource copy the table rows into the matrix. The form stays frozen during these
 * steps, and any failure is reported on the status bar.
 */
using System;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabel;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintParams
{
    class PrintParamsForm : AbstractFormInitializer
    {
        public PrintParamsForm(Application application) : base(application) { }

		public override void InitializeForm(Form form)
		{
			try
			{
				form.Freeze(true);

                // If the item is not a Matrix, the `as` cast gives null, the next line throws, and
                // the catch below reports that exception.
                Matrix mtxPrtPrms = form.Items.Item("mtxPrtPrms").Specific as Matrix;

                // Matrix column ids differ from the data table column names; for example,
                // colPrmNme reads colParamName. A rename on either side must be matched on the
                // other.
                mtxPrtPrms.Columns.Item("colRowNo").DataBind.Bind("dtPrintParams", "colRowNo");
                mtxPrtPrms.Columns.Item("colPrmNme").DataBind.Bind("dtPrintParams", "colParamName");
                mtxPrtPrms.Columns.Item("colPrmVal").DataBind.Bind("dtPrintParams", "colParamValue");
                // This call comes after the bindings because it fills the matrix through them.
                mtxPrtPrms.LoadFromDataSource();
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_PrtParams_FormInitError", new object[1] { ex.Message });
			}
			finally
			{
				form.Freeze(false);
			}
		}      
      
        class Controls
        {
            public Controls() { }

        }

        class DataSources
        {
            public DataSources() { }

            class DataTables
            {
                public DataTables() { }
            }

            class DbDataSources
            {
                public DbDataSources() { }
            }

            class UserDataSources
            {
                public UserDataSources() { }
            }

        }

        class ChooseFromLists
        {
            public ChooseFromLists() { }

        }

    }
}
