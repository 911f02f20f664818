/*
 * Prepares a property selector screen. InitializeForm fills data table "Prps" with the item
 * properties, binds matrix "5" to it, and sets defaults for three user data sources. It then
 * disables several items, including the matrix and its checkbox column. The calls run in that
 * order inside a freeze, and errors are shown on the status bar and registered. GetScalingData
 * supplies resizing entries for seven controls.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertiesSelector
{
    [LoadForm("UI/Forms/Custom/ItemPropertiesSelector/DORBEFEN_ItemPropertiesSelectorForm.xml",
        new string[] {
            "DORBEFEN_IPSF"
        },
        RequiredLicenceType.ProcessForceBase)]
    class ItemPropertiesSelectorForm : AbstractFormInitializer
    {
        internal class Controls
        {
            internal class Properties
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
                internal class Properties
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

        public ItemPropertiesSelectorForm(Application application) : base(application)
        {
        }

        // The data table must be filled before the matrix binds and loads it, and the controls are
        // disabled only after the matrix holds its rows.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                InitializeDataTable(form);
                InitializeMatrix(form);
                InitializeControlsUserDataSources(form);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }
        // The argument 1 is only the list's initial capacity; the list grows to hold all seven
        // entries. Only "Rct" and "5" get the third argument.
        public override List<Control> GetScalingData()
        {
            return new List<Control>(1) {
                new Control("1", false),
                new Control("2", false),
                new Control("Rct", true, true),
                new Control("5", true, true),
                new Control("3", false),
                new Control("480000014", false),
                new Control("4", false)};
        }
        // Sets "Ignore" to "Y", "AND" to "1" and "Exactly" to "N". It then disables items "9",
        // "10", "7", "5", "3", "480000014" and "4", and makes matrix column "2" read-only, so the
        // initial screen accepts no input in these items.
        private void InitializeControlsUserDataSources(Form form)
        {
            form.DataSources.UserDataSources.Item("Ignore").ValueEx = "Y";
            form.DataSources.UserDataSources.Item("AND").ValueEx = "1";
            form.DataSources.UserDataSources.Item("Exactly").ValueEx = "N";

            form.Items.Item("9").Enabled = false;
            form.Items.Item("10").Enabled = false;
            form.Items.Item("7").Enabled = false;
            form.Items.Item("5").Enabled = false;
            (form.Items.Item("5").Specific as Matrix).Columns.Item("2").Editable = false;
            form.Items.Item("3").Enabled = false;
            form.Items.Item("480000014").Enabled = false;
            form.Items.Item("4").Enabled = false;
        }

        // Clears the table, then adds a fixed 64 rows before writing the property rows. With 10
        // properties, rows 0 to 9 are filled and rows 10 to 63 keep default values.
        private void InitializeDataTable(Form form)
        {
            var dataTable = form.DataSources.DataTables.Item("Prps");

            dataTable.Rows.Clear();
            dataTable.Rows.Add(64);

            var properties = ItemPropertiesTools.GetProperties();
            for (int rowNumber = 0; rowNumber < properties.Count; rowNumber++)
            {
                // RowNo holds the property's Id, not the loop index, and every row's IsChecked
                // starts as "N".
                dataTable.SetValue("RowNo", rowNumber, properties[rowNumber].Id);
                dataTable.SetValue("Name", rowNumber, properties[rowNumber].Name);
                dataTable.SetValue("IsChecked", rowNumber, "N");
            }
        }

        // Binds matrix columns "0", "1" and "2" to the RowNo, Name and IsChecked columns of
        // "Prps", then loads them, so the matrix shows what InitializeDataTable wrote.
        private void InitializeMatrix(Form form)
        {
            var matrix = form.Items.Item("5").Specific as Matrix;
            matrix.Columns.Item("0").DataBind.Bind("Prps", "RowNo");
            matrix.Columns.Item("1").DataBind.Bind("Prps", "Name");
            matrix.Columns.Item("2").DataBind.Bind("Prps", "IsChecked");

            matrix.LoadFromDataSourceEx(false);
        }
    }
}
