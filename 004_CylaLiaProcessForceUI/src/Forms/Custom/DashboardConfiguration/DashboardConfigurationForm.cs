/*
 * Shows the stored dashboard configurations in an editable matrix on the "DashConf" form.
 * InitializeForm freezes the form and binds each matrix column to the matching column of the
 * dtConfig data table. It then attaches choose-from-lists, fills the SAP form combo, and writes
 * one table row per entry in DashboardConfigLoader.DashboardConfiguraitons. Finally it pushes the
 * table into the matrix. Any exception is shown in the status bar and registered, and the form is
 * always made visible and unfrozen afterwards.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.Dashboards;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.DashboardConfiguration
{
    [LoadForm("DashConf",
        "UI/Forms/Custom/DashboardConfiguration/DashboardConfigurationForm.xml",
        new[] { "DashConfig" },
        RequiredLicenceType.Dashboard)]
    class DashboardConfigurationForm : AbstractFormInitializer
    {
        public DashboardConfigurationForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                var mtxConfig = form.Items.Item("mtxConfig").Specific as Matrix;
                // Binding every column to a dtConfig column of the same name is what lets the
                // single LoadFromDataSourceEx call at the end copy the filled table into the
                // matrix.
                mtxConfig.Columns.Item("colID").DataBind.Bind("dtConfig", "colID");
                mtxConfig.Columns.Item("colName").DataBind.Bind("dtConfig", "colName");
                mtxConfig.Columns.Item("colPFObj").DataBind.Bind("dtConfig", "colPFObj");
                mtxConfig.Columns.Item("colSapForm").DataBind.Bind("dtConfig", "colSapForm");
                mtxConfig.Columns.Item("colLnkFld").DataBind.Bind("dtConfig", "colLnkFld");
                mtxConfig.Columns.Item("colPFObjPr").DataBind.Bind("dtConfig", "colPFObjPr");

                // The link-field and property columns open the "LinkFields" and "PFProperties"
                // choose-from-lists, and each uses the ItemCode alias.
                mtxConfig.Columns.Item("colLnkFld").ChooseFromListUID = "LinkFields";
                mtxConfig.Columns.Item("colLnkFld").ChooseFromListAlias = "ItemCode";
                mtxConfig.Columns.Item("colPFObjPr").ChooseFromListUID = "PFProperties";
                mtxConfig.Columns.Item("colPFObjPr").ChooseFromListAlias = "ItemCode";

                // Valid values are added to the combo of row 0 of colSapForm before any data row
                // is loaded, one key/description pair per entry that B1PanaConfigReader.GetForms
                // returns.
                ComboBox cbSapForms = mtxConfig.GetCellSpecific("colSapForm", 0);
                foreach (KeyValuePair<string,string> pair in B1PanaConfigReader.GetForms())
                {
                    cbSapForms.ValidValues.Add(pair.Key,pair.Value);
                }

                // Both combo columns display only the description of the selected value, not its
                // key.
                UITools.SetExpandTypeToCombobox(form, "mtxConfig", new[] { "colPFObj","colSapForm" }, BoExpandType.et_DescriptionOnly);

                var dtConfig = form.DataSources.DataTables.Item("dtConfig");
                // With no stored configurations, one blank row is still added, so the matrix opens
                // with a single editable line whose ID is 1.
                if (DashboardConfigLoader.DashboardConfiguraitons.Count == 0)
                {
                    dtConfig.Rows.Add();
                    // The row is added before the ID is written, so the new row's index is
                    // Rows.Count - 1 and its ID is Rows.Count, which makes IDs 1-based.
                    dtConfig.SetValue("colID", dtConfig.Rows.Count - 1, dtConfig.Rows.Count);
                }
                else
                {
                    
                    // Rows follow the loader's order. For example, the third configuration goes to
                    // row index 2, gets ID 3, and has its name, object, property, SAP form and
                    // link field copied into that row.
                    foreach (DashboardConfig config in DashboardConfigLoader.DashboardConfiguraitons)
                    {
                        dtConfig.Rows.Add();
                        dtConfig.SetValue("colID", dtConfig.Rows.Count - 1, dtConfig.Rows.Count);
                        dtConfig.SetValue("colName", dtConfig.Rows.Count - 1, config.Name);
                        dtConfig.SetValue("colPFObj", dtConfig.Rows.Count - 1, config.PFObject);
                        dtConfig.SetValue("colPFObjPr", dtConfig.Rows.Count - 1, config.PFObjectProperty);
                        dtConfig.SetValue("colSapForm", dtConfig.Rows.Count - 1, config.SapForm);
                        dtConfig.SetValue("colLnkFld", dtConfig.Rows.Count - 1, config.SapLinkField);
                    }
                    
                }

                // The matrix shows nothing from dtConfig until this call copies the table into it.
                mtxConfig.LoadFromDataSourceEx();
            }
            catch (Exception ex)
            {
                // The exception message is passed as the argument of the translated init-error
                // text.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new Object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Running this in finally keeps the form from staying frozen or hidden when
                // initialization throws partway.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #region Controls

        // This nested class and the ones below hold only a public parameterless constructor and
        // declare no fields or other methods.
        public class Controls
        {
            public Controls()
            {
            }
        }

        #endregion

        #region DataSources

        public class DataSources
        {
            public DataSources()
            {
            }

            public class DataTables
            {
                public DataTables()
                {
                }

                public class dtConfig
                {
                    public dtConfig()
                    {
                    }

                    public class Columns
                    {
                        public Columns()
                        {
                        }
                    }
                }

                public class dtLnkField
                {
                    public dtLnkField()
                    {
                    }

                    public class Columns
                    {
                        public Columns()
                        {
                        }
                    }
                }

                public class dtPfProp
                {
                    public dtPfProp()
                    {
                    }

                    public class Columns
                    {
                        public Columns()
                        {
                        }
                    }
                }
            }

            public class DbDataSources
            {
                public DbDataSources()
                {
                }
            }

            public class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        #endregion

        #region ChooseFromLists

        public class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        #endregion

        #region ContextMenuItems

        public class ContextMenuItems
        {
            public ContextMenuItems()
            {
            }
        }

        #endregion
    }
}
