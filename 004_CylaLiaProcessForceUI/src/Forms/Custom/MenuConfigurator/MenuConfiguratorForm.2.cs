/*
 * Builds the menu configurator screen. It fills a user combo box from the OUSR table, loads menu
 * data through two extractors and offers the SAP menu paths as choices in one matrix column. It
 * writes one data-table row per ProcessForce menu entry, binds the matrix columns to that table
 * and loads the matrix. Each helper wraps its failure in a new exception with a fixed message.
 * InitializeForm catches these and shows them on the status bar. On success or failure, the form
 * ends visible and unfrozen.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu.MenuConfigurator;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MenuConfigurator
{
    [LoadForm("UI/Forms/Custom/MenuConfigurator/DORBEFEN_MenuConfiguratorForm.xml", new[] { "DORBEFEN_25" },
        RequiredLicenceType.PickOrderManagement, RequiredLicenceType.PROCESSFORCE)]
    internal class MenuConfiguratorForm : AbstractFormInitializer
    {
        public MenuConfiguratorForm(Application application)
            : base(application)
        { }

        #region Controls
        // Empty nested classes. They hold no column or data-source names.
        internal class Controls
        {
            #region MenuConfigurationMatrix
            internal class MenuConfigurationMatrixColumns { };
            #endregion
        }
        #endregion

        #region DataSources
        internal class DataSources
        {
            #region MenuConfigurationDataTable
            internal class MenuConfigurationDataTableColumns { };
            #endregion
        }
        #endregion


        #region Form Initialization
        // The order matters: the path choices must exist on "sapPthCol" before the matrix loads,
        // and the columns must be bound before LoadFromDataSource copies the table into the
        // matrix.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                // The warning before the extractors are built and the one after them bracket what
                // may be the slow part, so the user sees progress on the status bar.
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_InitializeMenuCollectionMessage"),
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);

                // This runs first. If it fails, the catch skips all menu loading, and the form
                // still opens empty because of the finally block.
                InitializeUserComboBox(form);

                SapBoMenuExtractor sapExtractor = new SapBoMenuExtractor(ConnectionHolder.Application.Menus);
                // The ProcessForce extractor takes the current company user name.
                ProcessForceMenuExtractor pfExtractor = new ProcessForceMenuExtractor(ConnectionHolder.Company.UserName);

                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_InitializeMenuCollectionCompletedMessage"),
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);

                Matrix menuCofigurationMatrix = form.Items.Item("menuCfgMtx").Specific as Matrix;
                InitializeSapBoMenuPathColumn(menuCofigurationMatrix, sapExtractor);

                DataTable menuConfigurationDataTable = form.DataSources.DataTables.Item("menuCfgDt");
                InitializeMenuConfiguratorDataTable(menuConfigurationDataTable, pfExtractor);

                BindMenuConfiguratorMatrixColumns(menuCofigurationMatrix, menuConfigurationDataTable);
                menuCofigurationMatrix.LoadFromDataSource();
            }
            catch (Exception exc)
            {
                // Only the outer message is shown. For a helper failure this is the helper's fixed
                // wrapper text, and the inner cause stays inside InnerException.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0} ({1})",
                    Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_InitializeMenuCollectionFailedError"), exc.Message),
                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
            }
            finally
            {
                // Runs on every path, so the form becomes visible and unfrozen even when
                // initialization failed partway.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Fills the path column's choices with key UniqueId and description Path. It returns true
        // or throws, never false.
        private bool InitializeSapBoMenuPathColumn(Matrix matrix, SapBoMenuExtractor sapExtractor)
        {
            try
            {
                Column sapMenuPathColumn = matrix.Columns.Item("sapPthCol");

                foreach (SapBoMenuData sapMenuData in sapExtractor.MenuData)
                {
                    // Because the key is the menu UniqueId, the FatherUniqueId written into
                    // "sapPthCol" below shows as its readable path.
                    sapMenuPathColumn.ValidValues.Add(sapMenuData.UniqueId, sapMenuData.Path);
                }
            }
            catch (Exception exc)
            {
                throw new Exception("The ValidValues collection for SAP Business One Path Menu column could not be initialized.", exc);
            }

            return true;
        }

        private bool InitializeMenuConfiguratorDataTable(DataTable dataTable, ProcessForceMenuExtractor pfExtractor)
        {
            try
            {
                // Clearing before adding keeps the table at exactly MenuData.Count rows. With 0
                // entries it stays empty.
                dataTable.Rows.Clear();
                dataTable.Rows.Add(pfExtractor.MenuData.Count);

                for (int i = 0; i < pfExtractor.MenuData.Count; i++)
                {
                    // The row number is 1-based: index 0 shows as 1.
                    dataTable.SetValue("rowNoCol", i, (i + 1));
                    dataTable.SetValue("pfmUidCol", i, pfExtractor.MenuData[i].UniqueId);
                    dataTable.SetValue("pfmDscCol", i, pfExtractor.MenuData[i].Description);
                    dataTable.SetValue("pfmDspCol", i, pfExtractor.MenuData[i].DisplayState);
                    // The parent menu ID is stored in the path column and matched against the
                    // ValidValues keys added in InitializeSapBoMenuPathColumn.
                    dataTable.SetValue("sapPthCol", i, pfExtractor.MenuData[i].FatherUniqueId);
                    dataTable.SetValue("sapPosCol", i, pfExtractor.MenuData[i].Position);
                }

                return true;
            }
            catch (Exception exc)
            {
                throw new Exception("The Menu Configurator DataTable object could not be initialized.", exc);
            }
        }

        private bool BindMenuConfiguratorMatrixColumns(Matrix matrix, DataTable dataTable)
        {
            try
            {
                // Each matrix column is bound to the same-named column of the "menuCfgDt" table.
                // The IDs must match those in the XML layout and the data table.
                matrix.Columns.Item("rowNoCol").DataBind.Bind("menuCfgDt", "rowNoCol");
                matrix.Columns.Item("pfmUidCol").DataBind.Bind("menuCfgDt", "pfmUidCol");
                matrix.Columns.Item("pfmDscCol").DataBind.Bind("menuCfgDt", "pfmDscCol");
                matrix.Columns.Item("pfmDspCol").DataBind.Bind("menuCfgDt", "pfmDspCol");
                matrix.Columns.Item("sapPthCol").DataBind.Bind("menuCfgDt", "sapPthCol");
                matrix.Columns.Item("sapPosCol").DataBind.Bind("menuCfgDt", "sapPosCol");

                return true;
            }
            catch (Exception exc)
            {
                // The original error is kept as the inner exception of the rethrown one.
                throw new Exception("The Menu Configurator Matrix columns could not be bound to the DataTable object.", exc);
            }
        }

        // Adds one choice per user, keyed by user code with the user name as description, in
        // dictionary key order.
        private bool InitializeUserComboBox(Form form)
        {
            try
            {
                Dictionary<string, string> usersData = GetSapBoUsersData();
                ComboBox usersComboBox = form.Items.Item("usrCbx").Specific;

                foreach (string key in usersData.Keys)
                {
                    usersComboBox.ValidValues.Add(key, usersData[key]);
                }

                return true;
            }
            catch (Exception exc)
            {
                throw new Exception("The ValidValues collection for User ComboBox control could not be initialized.", exc);
            }

        }

        // Reads USER_CODE and U_NAME from OUSR into a dictionary keyed by code. Any error,
        // including Dictionary.Add on a repeated code, is rethrown wrapped.
        private Dictionary<string, string> GetSapBoUsersData()
        {
            Dictionary<string, string> retVal = new Dictionary<string, string>();

            try
            {
                QueryManager qManager = new QueryManager();
                qManager.SimpleTableName = "OUSR";
                // Field order sets the indexes read below: 0 is USER_CODE and 1 is U_NAME.
                qManager.SetSimpleResultFields("USER_CODE", "U_NAME");

                // The using block disposes the recordset on every exit, including both return
                // statements.
                using (CTRecordset dbRecordset = qManager.ExecuteSimpleParameters(string.Empty))
                {
                    int recordCount = dbRecordset.RecordCount;

                    // No users gives an empty dictionary, so the combo box gets no choices.
                    if (recordCount == 0)
                    {
                        return retVal;
                    }

                    for (int i = 0; i < recordCount; i++)
                    {
                        string userCode = dbRecordset.Fields.Item(0).Value;
                        string userName = dbRecordset.Fields.Item(1).Value;

                        retVal.Add(userCode, userName);
                        // Without MoveNext every pass would reread the first record.
                        dbRecordset.MoveNext();
                    }

                    return retVal;
                }
            }
            catch (Exception exc)
            {
                throw new Exception("An error occurred while the data of SAP Business One users was retrieving.", exc);
            }
        }

        #endregion

        #region Utilities
        /// <summary>
        /// Function checks if the control exists on the form
        /// </summary>
        /// <param name="uniqueId">Control uniqueId</param>
        /// <returns>Returns true if the control with uniqueId exists on the form, false if control doesn't exists</returns>
        private bool IsObjectAlive(SAPbouiCOM.Form form, string uniqueId)
        {
            // Walks the form's items and stops at the first UniqueID equal to the argument. The
            // comparison is ordinal and case-sensitive.
            bool objectIsAlive = false;
            var enumerator = form.Items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (((SAPbouiCOM.Item)enumerator.Current).UniqueID == uniqueId)
                {
                    objectIsAlive = true;
                    break;
                }
            }
            return objectIsAlive;
        }

        #endregion
    }
}
