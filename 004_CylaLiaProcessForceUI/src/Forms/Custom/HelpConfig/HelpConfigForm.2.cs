/*
 * Sets up the help configuration form. It freezes the form and shows an info message, then limits
 * the form type column of the help-files matrix to a fixed list of values. Next it loads the help
 * configuration data table, binds it to the matrix and refreshes the matrix from it. Each helper
 * returns a bool, and the first one that returns false shows its own translated error key on the
 * status bar and stops the setup. The finally block always makes the form visible and unfreezes
 * it, even after an early return or an exception.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System.Collections.Generic;


namespace CylaLia.ProcessForce.UI.Forms.Custom.HelpConfig
{
    [LoadForm(@"UI/Forms/Custom/HelpConfig/DORBEFEN_HelpConfigForm.xml", new string[] { "DORBEFEN_65" }, RequiredLicenceType.Activities,
        RequiredLicenceType.ProFormaB)]
    class HelpConfigForm : AbstractFormInitializer
    {
        public HelpConfigForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the form from redrawing while the matrix column and data binding
                // change.
                form.Freeze(true);
                HelpConfiguratorTools.SetInfoMessage(form);
                Matrix matrix = form.Items.Item("hlpFlsMtx").Specific as Matrix;
                DataTable dataTable = form.DataSources.DataTables.Item("helpCfgDt");

                List<string> validValues = new List<string>();
                // These strings are passed unchanged to the helper, which makes them the only
                // values the form type column offers.
                validValues.AddRange(new[] { "Batches", "DORBEFEN_DataSelector", "150", "139", "Serials", "62" });

                if (!HelpConfiguratorTools.SetColumnValidValues(matrix.Columns.Item("frmTypCol"), validValues))
                {
                    StatusBarTools.DisplayErrorMessage(@"DORBEFEN_HelpConfig_SetColumnValidValuesError");
                    // Returning from inside the try still runs the finally block, so the form is
                    // shown and unfrozen without data.
                    return;
                }


                // The column shows only the description of each valid value, not its key.
                matrix.Columns.Item("frmTypCol").ExpandType = BoExpandType.et_DescriptionOnly;
  
                if (!HelpConfiguratorTools.LoadData(dataTable))
                {
                    StatusBarTools.DisplayErrorMessage(@"DORBEFEN_HelpConfig_LoadDataError");
                    return;
                }

                if (!HelpConfiguratorTools.BindDataTable(matrix, dataTable))
                {
                    StatusBarTools.DisplayErrorMessage(@"DORBEFEN_HelpConfig_BindDataError");
                    return;
                }
                // Binding alone does not fill the grid, so this call copies the bound rows into
                // the matrix.
                matrix.LoadFromDataSource();
            }
            catch (Exception ex)
            {
                // Exceptions from any step are reported under one generic key, with the exception
                // message passed along.
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            internal class HelpFiles
            {
                internal class Columns
                {

                }
            }
        }


        internal class DataSources
        {
            internal class DataTables
            {
                internal class HelpFiles
                {
                    internal class Columns
                    {

                    }
                }

                internal class ItemUniqueIds
                {
                    internal class Columns
                    {

                    }
                }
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
