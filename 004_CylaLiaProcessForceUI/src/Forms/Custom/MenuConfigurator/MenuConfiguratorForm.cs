/*
 * Fills a menu configurator form with two sets of data: a user combo box built from the OUSR
 * table, and a matrix listing ProcessForce menus. Each ProcessForce menu row shows its father
 * menu, picked from the SAP Business One menu paths. InitializeForm runs the steps in order: fill
 * the users combo, build both menu extractors, give the path column its choices, fill the data
 * table, bind the columns, then load the matrix. Each helper wraps its error in a new exception
 * with a fixed message. InitializeForm catches any of these and reports it on the status bar, so a
 * failed step stops the remaining ones without stopping the add-on.
 */
using System;
using System.Collections.Generic;

using SAPbobsCOM;

using SAPbouiCOM;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Menu.MenuConfigurator;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MenuConfigurator
{
    [LoadForm("DORBEFEN_MenuConfig", "UI/Forms/Custom/MenuConfigurator/DORBEFEN_MenuConfiguratorForm.xml", new string[] { "DORBEFEN_25" }, RequiredLicenceType.Inventory, RequiredLicenceType.ProcessForce)]
    internal class MenuConfiguratorForm : AbstractFormInitializer
    {
        public MenuConfiguratorForm(Application application) : base(application)
        { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true); // Freezes the form to optimize the performance of the form.

                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_InitializeMenuCollectionMessage"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);

                // Users are loaded first; if the query fails, no matrix work is done.
                InitializeUserComboBox(form);

                SapBoMenuExtractor sapExtractor = new SapBoMenuExtractor(ConnectionHolder.Application.Menus);
                // The ProcessForce extractor gets the current company user name, while the SAP
                // extractor reads the application's menu collection.
                ProcessForceMenuExtractor pfExtractor = new ProcessForceMenuExtractor(ConnectionHolder.Company.UserName);

                // The completion message comes after both extractors are built, so it marks the
                // end of menu collection, not of the whole form setup.
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_InitializeMenuCollectionCompletedMessage"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);

                Matrix matrix = form.Items.Item("menuCfgMtx").Specific as Matrix;

                // The path column's choices are added before the data is loaded, so the father ids
                // stored in the data table can be shown as their paths.
                InitializeSapBoMenuPathColumn(matrix, sapExtractor);

                DataTable dataTable = form.DataSources.DataTables.Item("menuCfgDt");

                InitializeMenuConfiguratorDataTable(dataTable, pfExtractor);

                BindMenuConfiguratorMatrixColumns(matrix, dataTable);

                matrix.LoadFromDataSource();
            }
            catch (Exception ex)
            {
                // ex.Message is the wrapper's fixed text from the failing helper, not the message
                // of the inner cause.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0} ({1})", Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_InitializeMenuCollectionFailedError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
            }
            finally
            {
                // Runs on success and on failure, so the form is always shown and never left
                // frozen, even when half filled.
                form.Visible = true;
                form.Freeze(false); // Unfreezes the form.
            }
        }

        // Each SAP menu becomes one valid value: its UniqueId is the stored key and its Path is
        // the text shown. The return value is always true; failure comes as an exception instead.
        private bool InitializeSapBoMenuPathColumn(Matrix matrix, SapBoMenuExtractor sapExtractor)
        {
            try
            {
                Column sapPathColumn = matrix.Columns.Item("sapPthCol");

                foreach (SapBoMenuData _menuData in sapExtractor.MenuData)
                {
                    sapPathColumn.ValidValues.Add(_menuData.UniqueId, _menuData.Path);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("The ValidValues collection for SAP Business One Path Menu column could not be initialized.", ex);
            }

            return true;
        }

        // Row i of the data table holds ProcessForce menu i, so the data table has exactly as many
        // rows as the extractor has menus.
        private bool InitializeMenuConfiguratorDataTable(DataTable dataTable, ProcessForceMenuExtractor pfExtractor)
        {
            try
            {
                // Clearing first keeps rows from an earlier fill out of the new count.
                dataTable.Rows.Clear();

                // All rows are added in one call, so the SetValue calls below only ever write to
                // rows that already exist.
                dataTable.Rows.Add(pfExtractor.MenuData.Count);

                for (int i = 0; i < pfExtractor.MenuData.Count; i++)
                {
                    // The shown row number is one-based, so the first menu (i = 0) shows 1 and the
                    // fifth (i = 4) shows 5.
                    dataTable.SetValue("rowNoCol", i, i + 1);
                    dataTable.SetValue("pfmUidCol", i, pfExtractor.MenuData[i].UniqueId);
                    dataTable.SetValue("pfmDscCol", i, pfExtractor.MenuData[i].Description);
                    dataTable.SetValue("pfmDspCol", i, pfExtractor.MenuData[i].DisplayState);
                    // The path column stores the menu's FatherUniqueId; it matches the key of one
                    // of the valid values set in InitializeSapBoMenuPathColumn, so the parent's
                    // path is shown.
                    dataTable.SetValue("sapPthCol", i, pfExtractor.MenuData[i].FatherUniqueId);
                    dataTable.SetValue("sapPosCol", i, pfExtractor.MenuData[i].Position);
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("The Menu Configurator DataTable object could not be initialized.", ex);
            }
        }

        // Each matrix column is bound to the data table column of the same name;
        // LoadFromDataSource in InitializeForm depends on these bindings being made first.
        private bool BindMenuConfiguratorMatrixColumns(Matrix matrix, DataTable dataTable)
        {
            try
            {
                matrix.Columns.Item("rowNoCol").DataBind.Bind("menuCfgDt", "rowNoCol");
                matrix.Columns.Item("pfmUidCol").DataBind.Bind("menuCfgDt", "pfmUidCol");
                matrix.Columns.Item("pfmDscCol").DataBind.Bind("menuCfgDt", "pfmDscCol");
                matrix.Columns.Item("pfmDspCol").DataBind.Bind("menuCfgDt", "pfmDspCol");
                matrix.Columns.Item("sapPthCol").DataBind.Bind("menuCfgDt", "sapPthCol");
                matrix.Columns.Item("sapPosCol").DataBind.Bind("menuCfgDt", "sapPosCol");

                return true;
            }
            catch (Exception ex)
            {
                // The original error is kept as the inner exception, so the caller sees the cause.
                throw new Exception("The Menu Configurator Matrix columns could not be bound.", ex);
            }
        }

        // The dictionary key becomes the combo value and the user name its description.
        private bool InitializeUserComboBox(SAPbouiCOM.Form form)
        {
            try
            {
                Dictionary<string, string> usersData = GetSapBoUsersData();

                ComboBox usersB1ComboBox = form.Items.Item("usrCbx").Specific;

                foreach (string _key in usersData.Keys)
                {
                    usersB1ComboBox.ValidValues.Add(_key, usersData[_key]);
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("The ValidValues collection for User ComboBox control could not be initialized.", ex);
            }
        }

        // Returns user code to user name pairs. It returns an empty dictionary when the table has
        // no rows. A duplicate user code makes Dictionary.Add throw, which is rethrown wrapped
        // like any other error.
        private Dictionary<string, string> GetSapBoUsersData()
        {
            Dictionary<string, string> sapBoUsers = new Dictionary<string, string>();

            try
            {
                QueryManager queryManager = new QueryManager();

                queryManager.SimpleTableName = "OUSR";
                // The field order sets the column indexes read below: 0 is USER_CODE and 1 is
                // U_NAME.
                queryManager.SetSimpleResultFields(new string[2] { "USER_CODE", "U_NAME" });

                // The using block disposes the recordset on every return path, including the early
                // return on zero rows.
                using (CTRecordset rs = queryManager.ExecuteSimpleParameters(string.Empty))
                {
                    int usersCount = rs.RecordCount;

                    if (usersCount == 0)
                        return sapBoUsers;

                    for (int i = 0; i < usersCount; i++)
                    {
                        // Fields always read from the current record, so MoveNext at the end of
                        // each pass is what moves the loop to the next user.
                        dynamic key = rs.Fields.Item(0).Value;
                        dynamic value = rs.Fields.Item(1).Value;

                        sapBoUsers.Add((string)key, (string)value);

                        rs.MoveNext();
                    }
                    return sapBoUsers;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("An error occurred while the data of SAP Business One users was retrieving.", ex);
            }
        }

        internal class DataSources
        {
            internal class MenuConfigurationDataTableColumns { }
        }

        internal class Controls
        {
            internal class MenuConfigurationMatrixColumns { }
        }
    }
}
