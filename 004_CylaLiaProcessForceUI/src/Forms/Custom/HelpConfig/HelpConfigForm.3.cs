/*
 * Builds the help configuration screen. It gives a matrix column a fixed list of six form types,
 * loads help records into the form's "helpCfgDt" data table, binds that table to the "hlpFlsMtx"
 * matrix and then fills the matrix from it. Each step goes through HelpConfiguratorTools. A false
 * result shows a translated error key and skips the remaining steps. The form stays frozen
 * throughout, and the finally block shows and unfreezes it whether initialization completed,
 * returned early or threw.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.HelpConfig;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.HelpConfig
{
    [LoadForm("UI/Forms/Custom/HelpConfig/DORBEFEN_HelpConfigForm.xml", new string[] { "DORBEFEN_65" }, RequiredLicenceType.BusinessObject)]
    class HelpConfigForm : AbstractFormInitializer
    {
        #region Implementation
        public HelpConfigForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing holds back redraws while the matrix and its column change. The matching
                // Freeze(false) sits in finally, so neither an early return nor an exception
                // leaves the form frozen.
                form.Freeze(true);
                HelpConfiguratorTools.SetInfoMessage(form);

                Matrix helpMatrix = form.Items.Item("hlpFlsMtx").Specific as SAPbouiCOM.Matrix;
                DataTable helpFileDataTable = form.DataSources.DataTables.Item("helpCfgDt");

                List<string> availabelValidValues = new List<string>();
                availabelValidValues.AddRange(new string[] { "Batches", "DORBEFEN_DataSelector", "150", "139", "Serials", "62" });

                // The six strings become the column's allowed values. A false result stops here,
                // so the matrix is neither bound nor loaded, though finally still shows the form.
                if (!HelpConfiguratorTools.SetColumnValidValues(helpMatrix.Columns.Item("frmTypCol"), availabelValidValues))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_SetColumnValidValuesError");
                    return;
                }
                helpMatrix.Columns.Item("frmTypCol").ExpandType = BoExpandType.et_DescriptionOnly;

                if (!HelpConfiguratorTools.LoadData(helpFileDataTable))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_LoadDataError");
                    return;
                }
                if (!HelpConfiguratorTools.BindDataTable(helpMatrix, helpFileDataTable))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_BindDataError");
                    return;
                }
                // Pushes the rows now held in the bound data table into the matrix display.
                helpMatrix.LoadFromDataSource();
            }
            catch (Exception ex)
            {
                // An exception from any item, column or tool call lands here and is reported with
                // its message. The form is still made visible by finally.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }
        #endregion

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
