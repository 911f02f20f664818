/*
 * Fills the item properties selector form with data. Under a frozen form, it first loads the
 * property list into the "Prps" data table. It then binds matrix "5"'s three columns to that table
 * and loads it. Last, it presets three user data sources and disables most input items, including
 * the checkbox column. The order matters, because the matrix copies the table's rows when it
 * loads. Errors are shown and registered rather than thrown, and the form is always shown and
 * unfrozen afterwards. GetScalingData separately tells the resizer how each listed control
 * behaves.
 */
using CylaLia.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Exceptions;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertiesSelector
{
    [Core.UI.Attributes.LoadForm(@"UI/Forms/Custom/ItemPropertiesSelector/DORBEFEN_ItemPropertiesSelectorForm.xml",
                          new string[] { "DORBEFEN_IPSF" }, RequiredLicenceType.Standard, RequiredLicenceType.Any)]
    internal class ItemPropertiesSelectorForm : AbstractFormInitializer
    {
        // Passes the application to the base class only.
        public ItemPropertiesSelectorForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            
            try
            {
                form.Freeze(true);
                // The data table must be filled before InitializeMatrix, because the matrix copies
                // rows from the table when it loads.
                InitializeDataTable(form);
                InitializeMatrix(form);
                // Runs last, so the item disabling applies to controls that already hold data.
                InitializeControlsUserDataSources(form);
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and registered; the method does not throw them on.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Always reached, so the form becomes visible and unfrozen even after a failed
                // setup.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Returns seven resize entries. "Rct" and matrix "5" use the three-argument form; the rest
        // use the two-argument form with false.
        public override List<Core.UI.Resizing.Control> GetScalingData()
        {
            List<Core.UI.Resizing.Control> resizingControls = new List<Core.UI.Resizing.Control>(1);

            resizingControls.Add(new Core.UI.Resizing.Control("1", false));
            resizingControls.Add(new Core.UI.Resizing.Control("2", false));
            resizingControls.Add(new Core.UI.Resizing.Control("Rct", true, true));
            resizingControls.Add(new Core.UI.Resizing.Control("5", true, true));
            resizingControls.Add(new Core.UI.Resizing.Control("3", false));
            resizingControls.Add(new Core.UI.Resizing.Control("480000014", false));
            resizingControls.Add(new Core.UI.Resizing.Control("4", false));
            return resizingControls;
        }

        private void InitializeControlsUserDataSources(Form form)
        {
            // Presets the three user data sources to their starting values before anything is
            // enabled.
            form.DataSources.UserDataSources.Item("Ignore").ValueEx = "Y";
            form.DataSources.UserDataSources.Item("AND").ValueEx = "1";
            form.DataSources.UserDataSources.Item("Exactly").ValueEx = "N";
            form.Items.Item("9").Enabled = false;
            form.Items.Item("10").Enabled = false;
            form.Items.Item("7").Enabled = false;
            // The matrix item is disabled and its column "2", bound to IsChecked, is made
            // read-only, so the user cannot tick rows yet.
            form.Items.Item("5").Enabled = false;
            (form.Items.Item("5").Specific as Matrix).Columns.Item("2").Editable = false;
            form.Items.Item("3").Enabled = false;
            form.Items.Item("480000014").Enabled = false;
            form.Items.Item("4").Enabled = false;
        }

        private void InitializeDataTable(Form form)
        {
            var dt = form.DataSources.DataTables.Item("Prps");
            // The clear-then-add gives a fixed table of 64 rows, each time the form loads.
            dt.Rows.Clear();
            dt.Rows.Add(64);

            var data = ItemPropertiesTools.GetProperties();
            // Fills rows 0 to Count-1 in order. For example, with 10 properties rows 0–9 get data
            // and rows 10–63 stay blank.
            for (int i = 0; i < data.Count; i++)
            {
                var rowData = data[i];
                dt.SetValue("RowNo", i, rowData.Id);
                dt.SetValue("Name", i, rowData.Name);
                // Every property starts unchecked.
                dt.SetValue("IsChecked", i, "N");
            }
        }

        private void InitializeMatrix(Form form)
        {
            // Binds the matrix columns by ID: "0" shows RowNo, "1" shows Name and "2" shows
            // IsChecked from the "Prps" table.
            Matrix matrix = form.Items.Item("5").Specific as Matrix;
            matrix.Columns.Item("0").DataBind.Bind("Prps", ("RowNo"));
            matrix.Columns.Item("1").DataBind.Bind("Prps", ("Name"));
            matrix.Columns.Item("2").DataBind.Bind("Prps", ("IsChecked"));
            // Copies the table's current contents into the matrix, which is why the table must be
            // filled beforehand.
            matrix.LoadFromDataSourceEx(false);
        }

        internal class Controls
        {
            public Controls()
            {
            }

            internal class Properties
            {
                public Properties()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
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

                internal class Properties
                {
                    public Properties()
                    {
                    }

                    internal class Columns
                    {
                        public Columns()
                        {
                        }
                    }
                }
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }
    }
}
