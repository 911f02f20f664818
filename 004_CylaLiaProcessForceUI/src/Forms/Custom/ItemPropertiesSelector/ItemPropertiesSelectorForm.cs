/*
 * Sets up the item properties selector form. It fills a data table with the property list, binds a
 * matrix to that table, then sets default filter values and disables most controls. InitializeForm
 * runs these three steps in that order inside a freeze. The table must hold its rows before the
 * matrix loads from it. Errors are shown on the status bar and registered rather than rethrown,
 * and the form is always shown and unfrozen. GetScalingData separately supplies resizing entries
 * for seven items.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertiesSelector
{
    [LoadForm(ItemPropertiesSelectorForm.uid, "UI/Forms/Custom/ItemPropertiesSelector/DORBEFEN_ItemPropertiesSelectorForm.xml", new string[] { "DORBEFEN_IPSF" })]
    class ItemPropertiesSelectorForm : AbstractFormInitializer
    {
        public const string uid = "DORBEFEN_ItmPrpSct";

        public ItemPropertiesSelectorForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freeze suppresses redraw while rows and bindings change; the matching
                // Freeze(false) is in finally, so it runs even after an error.
                form.Freeze(true);
                // Must run before InitializeMatrix, because the matrix load copies whatever rows
                // the table holds at that moment.
                InitializeDataTable(form);
                InitializeMatrix(form);
                InitializeControlsUserDataSources(form);
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        public override List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
            // The rectangle "Rct" and the properties matrix get two true flags; the buttons and
            // checkboxes get a single false flag.
            return new List<CylaLia.Core.UI.Resizing.Control>()
            {
                 new CylaLia.Core.UI.Resizing.Control("1", false)
                ,new CylaLia.Core.UI.Resizing.Control("2", false)
                ,new CylaLia.Core.UI.Resizing.Control("Rct", true, true)
                ,new CylaLia.Core.UI.Resizing.Control(Controls.Properties.Uid, true, true)
                ,new CylaLia.Core.UI.Resizing.Control(Controls.GetAllCheckBox, false)
                ,new CylaLia.Core.UI.Resizing.Control("480000014", false)
                ,new CylaLia.Core.UI.Resizing.Control(Controls.RecurciveCheckBox, false)
            };
        }

        private void InitializeControlsUserDataSources(Form form)
        {
            // Writes the starting values of the bound user data sources, so the linked controls
            // show Ignore "Y", AND "1" and Exactly "N" on open.
            form.DataSources.UserDataSources.Item(DataSources.UserDataSources.Ignore).ValueEx = "Y";
            form.DataSources.UserDataSources.Item(DataSources.UserDataSources.And).ValueEx = "1";
            form.DataSources.UserDataSources.Item(DataSources.UserDataSources.Exactly).ValueEx = "N";
            // The buttons, the matrix and the checkboxes all start disabled, and nothing in this
            // class enables them again.
            form.Items.Item(Controls.OkButton).Enabled = false;
            form.Items.Item(Controls.CancelButton).Enabled = false;
            form.Items.Item(Controls.SelectButton).Enabled = false;
            form.Items.Item(Controls.Properties.Uid).Enabled = false;
            (form.Items.Item(Controls.Properties.Uid).Specific as Matrix).Columns.Item(Controls.Properties.Columns.Selected).Editable = false;
            form.Items.Item(Controls.GetAllCheckBox).Enabled = false;
            form.Items.Item("480000014").Enabled = false;
            form.Items.Item(Controls.RecurciveCheckBox).Enabled = false;
        }

        private void InitializeDataTable(Form form)
        {
            DataTable table = form.DataSources.DataTables.Item(DataSources.DataTables.Properties.Uid);
            // Clearing first removes any existing rows, so running this again does not stack new
            // rows on old ones. A fixed 64 rows are then added.
            table.Rows.Clear();
            table.Rows.Add(64);

            List<CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector.Property> properties = CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector.ItemPropertiesTools.GetProperties();

            // Each property fills the row at its own index. For example, with 3 properties rows 0
            // to 2 get Id, Name and "N", and rows 3 to 63 stay as added.
            for (int i = 0; i < properties.Count; i++)
            {
                table.SetValue(DataSources.DataTables.Properties.Columns.Id, i, properties[i].Id);
                table.SetValue(DataSources.DataTables.Properties.Columns.Name, i, properties[i].Name);
                // Every property starts unselected. The matrix's Selected column is bound to this
                // IsChecked column.
                table.SetValue(DataSources.DataTables.Properties.Columns.IsSelected, i, "N");
            }
        }

        private void InitializeMatrix(Form form)
        {
            Matrix matrix = form.Items.Item(Controls.Properties.Uid).Specific as Matrix;
            // Binds the matrix columns to the table columns: "0" to RowNo, "1" to Name and "2" to
            // IsChecked.
            matrix.Columns.Item(Controls.Properties.Columns.Id).DataBind.Bind(DataSources.DataTables.Properties.Uid, DataSources.DataTables.Properties.Columns.Id);
            matrix.Columns.Item(Controls.Properties.Columns.Name).DataBind.Bind(DataSources.DataTables.Properties.Uid, DataSources.DataTables.Properties.Columns.Name);
            matrix.Columns.Item(Controls.Properties.Columns.Selected).DataBind.Bind(DataSources.DataTables.Properties.Uid, DataSources.DataTables.Properties.Columns.IsSelected);
            // Copies the bound table rows into the matrix. This must follow the three Bind calls
            // above, or the columns would have no source.
            matrix.LoadFromDataSourceEx(false);
        }

        internal class DataSources
        {
            internal class DataTables
            {
                internal class Properties
                {
                    /// <summary>
                    /// Data table id used both when filling rows and when binding the matrix
                    /// columns.
                    /// </summary>
                    internal const string Uid = "Prps";

                    internal class Columns
                    {
                        internal const string Id = "RowNo";
                        internal const string Name = "Name";
                        internal const string IsSelected = "IsChecked";
                    }
                };
            };
            internal class UserDataSources
            {
                /// <summary>
                /// User data source keys whose starting values are set in
                /// InitializeControlsUserDataSources.
                /// </summary>
                internal const string Ignore = "Ignore";
                internal const string And = "AND";
                internal const string Exactly = "Exactly";
            };
        };

        internal class Controls
        {
            internal const string OkButton = "9";
            internal const string CancelButton = "10";
            internal const string SelectButton = "7";
            internal const string GetAllCheckBox = "3";
            internal const string RecurciveCheckBox = "4";

            internal class Properties
            {
                /// <summary>
                /// The matrix item uid, also listed in GetScalingData and disabled at startup.
                /// </summary>
                internal const string Uid = "5";

                internal class Columns
                {
                    internal const string Id = "0";
                    internal const string Name = "1";
                    internal const string Selected = "2";
                };
            };
        };
    }
}
