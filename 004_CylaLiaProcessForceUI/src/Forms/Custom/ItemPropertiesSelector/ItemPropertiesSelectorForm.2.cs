/*
 * Prepares the item properties selector form. InitializeForm freezes the form and fills the "Prps"
 * data table with the properties from ItemPropertiesTools. It then binds the matrix columns to
 * that table and loads it, and finally sets the AND/Ignore/Exactly user data sources and disables
 * the option controls and the matrix. GetScalingData lists the items the resizing logic handles.
 * The nested Controls and DataSources classes hold the UIDs those steps use, and several of their
 * constants are second names for the same value.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Utills;
using CylaLia.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Exceptions;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertiesSelector
{
    [LoadForm("UI/Forms/Custom/ItemPropertiesSelector/DORBEFEN_ItemPropertiesSelectorForm.xml", new string[] { "DORBEFEN_IPSF" }, RequiredLicenceType.ProcessForceBase)]
    class ItemPropertiesSelectorForm : AbstractFormInitializer
    {
        public ItemPropertiesSelectorForm(Application application) : base(application)
        { }
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                // Order matters here. The data table must hold the property rows before
                // InitializeMatrix binds the columns and calls LoadFromDataSourceEx, or the matrix
                // would load nothing.
                InitializeDataTable(form);
                InitializeMatrix(form);
                InitializeControlsUserDataSources(form);
            }
            catch (Exception exp)
            {
                // Errors from any of the three steps are shown and registered but not rethrown.
                // The steps after the failing one are skipped, and the form is still shown by the
                // finally block.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exp.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exp.Message, true, exp);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        public override List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
            // The list grows past its initial capacity of one to hold all seven entries. The
            // matrix and rectangle get two true flags, and the buttons and Or items get one false
            // flag.
            return new List<CylaLia.Core.UI.Resizing.Control>(1) 
            {
                new Core.UI.Resizing.Control(Controls.ApplyValues, false),
                new Core.UI.Resizing.Control(Controls.Cancel, false),
                new Core.UI.Resizing.Control(Controls.Rectangle, true, true),
                new Core.UI.Resizing.Control(Controls.Properties.MatrixUID, true, true),
                new Core.UI.Resizing.Control(Controls.Or, false),
                new Core.UI.Resizing.Control(Controls.Or1, false),
                new Core.UI.Resizing.Control(Controls.Or2, false)
            };
        }

        #region FormInitialization
        // The values are written to the user data sources before the bound controls are disabled,
        // so the disabled controls still show Ignore as "Y", AND as "1" and Exactly as "N".
        private void InitializeControlsUserDataSources(Form form)
        {
            form.DataSources.UserDataSources.Item(DataSources.UserDataSources.Ignore).ValueEx = "Y";
            form.DataSources.UserDataSources.Item(DataSources.UserDataSources.And).ValueEx = "1";
            form.DataSources.UserDataSources.Item(DataSources.UserDataSources.Exactly).ValueEx = "N";

            form.Items.Item(Controls.Exactly).Enabled = false;
            form.Items.Item(Controls.Ignore).Enabled = false;
            form.Items.Item(Controls.And).Enabled = false;

            // Disabling the matrix item alone does not change its columns. Marking the IsChecked
            // column non-editable also stops the check boxes from being changed.
            form.Items.Item(Controls.Properties.MatrixUID).Enabled = false;
            (form.Items.Item(Controls.Properties.MatrixUID).Specific as Matrix).Columns.Item(Controls.Properties.Columns.IsChecked).Editable = false;

            form.Items.Item(Controls.Or).Enabled = false;
            form.Items.Item(Controls.Or1).Enabled = false;
            form.Items.Item(Controls.Or2).Enabled = false;
        }
        private void InitializeDataTable(Form form)
        {
            DataTable dtProperties = form.DataSources.DataTables.Item(DataSources.DataTables.Properties.DataTableUID);
            // The table is cleared first, so calling this again does not append a second set of
            // rows.
            dtProperties.Rows.Clear();
            // A fixed 64 rows are added, however many properties are returned. Rows after the last
            // property get no values from the loop below.
            dtProperties.Rows.Add(64);
            List<Property> Properties = ItemPropertiesTools.GetProperties();
            for (int i = 0; i < Properties.Count; i++)
            {
                // Row i takes property i. Its Id goes into the RowNo column, and every row starts
                // unchecked with "N".
                dtProperties.SetValue(DataSources.DataTables.Properties.Columns.RowNo, i, Properties[i].Id);
                dtProperties.SetValue(DataSources.DataTables.Properties.Columns.Name, i, Properties[i].Name);
                dtProperties.SetValue(DataSources.DataTables.Properties.Columns.IsChecked, i, "N");
            }
        }
        private void InitializeMatrix(Form form)
        {
            Matrix Matrix = form.Items.Item(Controls.Properties.MatrixUID).Specific as Matrix;

			// Each matrix column is bound to the data table column of the same role, matched
			// through the two sets of UID constants.
			Matrix.Columns.Item(Controls.Properties.Columns.RowNo).DataBind.Bind(DataSources.DataTables.Properties.DataTableUID, DataSources.DataTables.Properties.Columns.RowNo);
			Matrix.Columns.Item(Controls.Properties.Columns.Name).DataBind.Bind(DataSources.DataTables.Properties.DataTableUID, DataSources.DataTables.Properties.Columns.Name);
			Matrix.Columns.Item(Controls.Properties.Columns.IsChecked).DataBind.Bind(DataSources.DataTables.Properties.DataTableUID, DataSources.DataTables.Properties.Columns.IsChecked);

			// This copies the already-filled data table rows into the bound matrix columns. It
			// only shows data because InitializeDataTable has already run.
			Matrix.LoadFromDataSourceEx(false);
        }
        #endregion

        #region Xml Variables
        // Controls holds the form item UIDs. The constants in DataSources name the data table, its
        // columns and the user data sources.
        internal class Controls
        {
            internal const string ApplyValues = "1";
            internal const string Cancel = "2";
            internal const string Rectangle = "Rct";
            internal const string Or = "3";
            internal const string Or1 = "480000014";
            internal const string Or2 = "4";
            internal const string And = "7";
            internal const string Exactly = "9";
            internal const string Ignore = "10";

            internal class Properties
            {
                internal const string MatrixUID = "5";

                internal class Columns
                {
                    internal const string RowNo = "0";
                    internal const string Name = "1";
                    internal const string IsChecked = "2";

                    public Columns()
                    {
                    }

                    /// <summary>
                    /// Id and Selected hold the same values as RowNo and IsChecked, so both names
                    /// address the same matrix columns.
                    /// </summary>
                    internal const string Id = "0";

                    internal const string Selected = "2";
                }

                public Properties()
                {
                }

                /// <summary>
                /// Uid holds the same value as MatrixUID.
                /// </summary>
                internal const string Uid = "5";
            }

            public Controls()
            {
            }

            internal const string OkButton = "9";
        }
        internal class DataSources
        {
            internal class DataTables
            {
                internal class Properties
                {
                    internal const string DataTableUID = "Prps";

                    internal class Columns
                    {
                        internal const string RowNo = "RowNo";
                        internal const string Name = "Name";
                        internal const string IsChecked = "IsChecked";

                        public Columns()
                        {
                        }

                        /// <summary>
                        /// Id and IsSelected hold the same column names as RowNo and IsChecked, so
                        /// both names read the same data table columns.
                        /// </summary>
                        internal const string Id = "RowNo";

                        internal const string IsSelected = "IsChecked";
                    }

                    public Properties()
                    {
                    }

                    /// <summary>
                    /// Uid holds the same name as DataTableUID.
                    /// </summary>
                    internal const string Uid = "Prps";
                }

                public DataTables()
                {
                }
            }
            internal class UserDataSources
            {
                /// <summary>
                /// These names must match the user data sources in the form XML.
                /// InitializeControlsUserDataSources looks them up by name through Item.
                /// </summary>
                internal const string Ignore = "Ignore";
                internal const string And = "AND";
                internal const string Exactly = "Exactly";

                public UserDataSources()
                {
                }
            }

            public DataSources()
            {
            }
        }
        #endregion
    }
}
