/*
 * Sets up the help-configuration form when it opens. It fills the dropdown of the form-type column
 * in the matrix with a fixed list of options, loads rows into the form's data table, binds that
 * table to the matrix and then shows the rows. Each step stops the setup with a status-bar error
 * if its helper returns false, and any exception is also reported on the status bar.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Xml;

using CylaLia.ProcessForce.UI.Events.Helpers;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.HelpConfig
{

    [LoadForm("DORBEFEN_HelpConfig", "UI/Forms/Custom/HelpConfig/DORBEFEN_HelpConfigForm.xml", new string[] { "DORBEFEN_65" }, RequiredLicenceType.HelpConfigurator, RequiredLicenceType.Standard)]
    internal class HelpConfigForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public HelpConfigForm(SAPbouiCOM.Application application) : base(application) { }
        
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the form from redrawing while the matrix is built. The finally
                // block unfreezes it on every path, so an early return or an exception never
                // leaves the form frozen.
                form.Freeze(true);
                HelpConfiguratorTools.SetInfoMessage(form);

                var _hlpFlsMtx = form.Items.Item("hlpFlsMtx").Specific as Matrix;
                var _hlpDataTable = form.DataSources.DataTables.Item("helpCfgDt");

                System.Collections.Generic.List<string> _arrOpt = new System.Collections.Generic.List<string>();

                // These strings become the dropdown's valid values. The column is set below to
                // show only their descriptions.
                _arrOpt.AddRange(new[] { "Batches", "DORBEFEN_DataSelector", "150",
                      "139", "Serials", "62" });

                if (!HelpConfiguratorTools.SetColumnValidValues
                       (_hlpFlsMtx.Columns.Item("frmTypCol"), _arrOpt))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_SetColumnValidValuesError");
                    // Returning early skips loading and binding, but the finally block still runs,
                    // so the form is shown partly set up.
                    return;
                }
                               
                _hlpFlsMtx.Columns.Item("frmTypCol").ExpandType = BoExpandType.et_DescriptionOnly;

                if (!HelpConfiguratorTools.LoadData(_hlpDataTable))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_LoadDataError");
                    return;
                }

                if (!HelpConfiguratorTools.BindDataTable(_hlpFlsMtx, _hlpDataTable))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_BindDataError");
                    return;
                }

                // Loading from the data source copies the bound table's rows into the matrix.
                // Without this call the matrix stays empty.
                _hlpFlsMtx.LoadFromDataSource();

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // These nested classes, and those below, are empty and hold no members.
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
