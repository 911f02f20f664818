/*
 * Sets up the dashboard configuration form. It binds the mtxConfig matrix columns to the dtConfig
 * data table and attaches choose-from lists and dropdown values. It then fills dtConfig with one
 * row per entry in DashboardConfigLoader.DashboardConfiguraitons and loads that table into the
 * matrix. All of this runs under a freeze. Any failure is shown on the status bar and registered,
 * and the form is still shown and unfrozen afterwards.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.Dashboards;
using SAPbouiCOM;
using System;
using RequiredLicenceType = Core.Model.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.DashboardConfiguration
{
    [LoadForm(@"UI/Forms/Custom/DashboardConfiguration/DashboardConfigurationForm.xml", new[] { "DashConfig" }, RequiredLicenceType.None, RequiredLicenceType.IssueCost)]
    internal class DashboardConfigurationForm : AbstractFormInitializer
    {
        public DashboardConfigurationForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                var matrix = form.Items.Item("mtxConfig").Specific as Matrix;
                // Each matrix column is bound to the dtConfig column of the same name, so the
                // SetValue calls below reach the matrix once LoadFromDataSourceEx runs.
                matrix.Columns.Item("colID").DataBind.Bind("dtConfig", "colID");
                matrix.Columns.Item("colName").DataBind.Bind("dtConfig", "colName");
                matrix.Columns.Item("colPFObj").DataBind.Bind("dtConfig", "colPFObj");
                matrix.Columns.Item("colSapForm").DataBind.Bind("dtConfig", "colSapForm");
                matrix.Columns.Item("colLnkFld").DataBind.Bind("dtConfig", "colLnkFld");
                matrix.Columns.Item("colPFObjPr").DataBind.Bind("dtConfig", "colPFObjPr");

                // Link field and object property cells open the LinkFields and PFProperties
                // choose-from lists, both returning the ItemCode alias.
                matrix.Columns.Item("colLnkFld").ChooseFromListUID = "LinkFields";
                matrix.Columns.Item("colLnkFld").ChooseFromListAlias = "ItemCode";

                matrix.Columns.Item("colPFObjPr").ChooseFromListUID = "PFProperties";
                matrix.Columns.Item("colPFObjPr").ChooseFromListAlias = "ItemCode";

                // Row 0 of colSapForm gives the column's combo; each form from
                // B1PanaConfigReader.GetForms() is added with its key as value and its value as
                // description.
                ComboBox combo = ((ComboBox)(matrix.GetCellSpecific("colSapForm", 0)));
                foreach (var kvp in (B1PanaConfigReader.GetForms()))
                    combo.ValidValues.Add(kvp.Key, kvp.Value);

                UITools.SetExpandTypeToCombobox(form, "mtxConfig", new string[] { "colPFObj", "colSapForm" }, BoExpandType.et_DescriptionOnly);

                var dt = form.DataSources.DataTables.Item("dtConfig");
                // With no stored configurations, one blank row is added so the matrix still has a
                // line to edit; after Add, Rows.Count is 1, so row index 0 gets colID 1.
                if (DashboardConfigLoader.DashboardConfiguraitons.Count == 0)
                {
                    dt.Rows.Add();
                    dt.SetValue("colID", dt.Rows.Count - 1, dt.Rows.Count);
                }
                else
                {
                    foreach (var config in DashboardConfigLoader.DashboardConfiguraitons)
                    {
                        dt.Rows.Add();
                        // colID is the 1-based position: for the third configuration the new row
                        // has index 2 and Rows.Count is 3, so colID is 3.
                        dt.SetValue("colID", dt.Rows.Count - 1, dt.Rows.Count);
                        dt.SetValue("colName", dt.Rows.Count - 1, config.Name);
                        dt.SetValue("colPFObj", dt.Rows.Count - 1, config.PFObject);
                        dt.SetValue("colPFObjPr", dt.Rows.Count - 1, config.PFObjectProperty);
                        dt.SetValue("colSapForm", dt.Rows.Count - 1, config.SapForm);
                        dt.SetValue("colLnkFld", dt.Rows.Count - 1, config.SapLinkField);
                    }
                }

                // Must follow all SetValue calls, since it copies the finished table into the
                // matrix.
                matrix.LoadFromDataSourceEx();
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success and on failure, so a partly filled form is still shown and not
                // left frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // The nested classes below declare no members; their names follow the form's data tables
        // dtConfig, dtLnkField and dtPfProp.
        public class Controls
        {
        }

        public class DataSources
        {
            public class DataTables
            {
                public class dtConfig
                {
                    public class Columns
                    {
                    }
                }

                public class dtLnkField
                {
                    public class Columns
                    {
                    }
                }

                public class dtPfProp
                {
                    public class Columns
                    {
                    }
                }
            }

            public class DbDataSources
            {
            }

            public class UserDataSources
            {
            }
        }

        public class ChooseFromLists
        {
        }

        public class ContextMenuItems
        {
        }
    }
}
