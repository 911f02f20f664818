/*
 * Shows the add-on's installation history in a grid. InitializeForm makes the form visible, sets
 * the grid column captions from translations and fills the grid through LoadHistory. It then
 * starts a background thread that enlarges the form to at least its stored original size.
 * LoadHistory copies every row of the @DORBEFEN_UHIS table into the InsHisData data table, newest
 * first. The grid column UniqueIDs are the keys both for the data-table columns that LoadHistory
 * writes and for the translation lookup.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.AboutScreen
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using CylaLia.Core;
    using CylaLia.Core.Common;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DataBinding;
    using CylaLia.Core.DataBinding.Filter;
    using CylaLia.Core.DI;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.DI.PersistentQueryProvider;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API.Accessors;
    using CylaLia.ProcessForce.API.DBObjects;
    using CylaLia.ProcessForce.API.Tools;
    using SAPbobsCOM;
    using SAPbouiCOM;
    using DataTable = SAPbouiCOM.DataTable;
    using Form = SAPbouiCOM.Form;

    [global::CylaLia.Core.UI.Attributes.LoadForm(
        @"UI/Forms/Custom/AboutScreen/PFInstallationHistory/PFInstallationHistoryForm.xml",
        new string[] { "DORBEFEN_InstallationHistory" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.ProcessForce)]
    internal class PFInstallationHistoryForm : AbstractFormInitializer
    {

        #region Column to Id Mapping
        
        // Keys are grid column UniqueIDs, which are also the data-table column names LoadHistory
        // writes to. Values are the message ids passed to the translation lookup. Grid columns not
        // listed here keep their captions from the form XML.
        private static readonly Dictionary<string, string> columnNameToTranslationMessageMapping = 
            new Dictionary<string, string>
            {
                {"CreateDate","PFInstallationHistoryCreateDate"},
                {"CreateTime","PFInstallationHistoryCreateTime"},
                {"DatabaseVersion","PFInstallationHistoryDatabaseVersion"},
                {"SAPUserID","PFInstallationHistorySAPUserID"},
                {"FullServerName","PFInstallationHistoryFullServerName"},
                {"DomainUserName","PFInstallationHistoryDomainUserName"},
                {"ClientArchitecture","PFInstallationHistoryClientArchutecture"}
            };

        #endregion

        public PFInstallationHistoryForm(Application application)
            : base(application)
        {

        }

        public override void InitializeForm(Form form)

        {
            // get a reference to the form items.
            SAPbouiCOM.Items items = form.Items;

            // Initialize the form variables.
            var installHistoryGrid = (Grid) items.Item("InsHisGrid").Specific;
            GridColumns dbColumns = installHistoryGrid.Columns;
            form.Settings.MatrixUID = "InsHisGrid";

            // The form is shown before the captions are set and the rows loaded, so those steps
            // act on a visible form.
            form.Visible = true;
            this.SetGridColumnTranslation(installHistoryGrid);
            LoadHistory(form);
            // The resize runs on its own thread after a 10 ms pause, so it happens after
            // InitializeForm has returned. Any exception there is swallowed and the form keeps its
            // current size.
            new Thread(() =>
            {
                try
                {
                    System.Threading.Thread.Sleep(10);
                    form.Freeze(true);
                    try
                    {
                        // Each dimension can only grow. A form 500 high with originalXmlHeight 600
                        // becomes 600 high, while a form 700 high stays 700.
                        int currentHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        int currentWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(currentWidth, currentHeight);
                    }
                    finally
                    {
                        // Unfreezing in finally keeps a failed Resize from leaving the form
                        // frozen.
                        form.Freeze(false);
                    }
                }
                catch (Exception)
                {
                }

            }).Start();
        }

        // Public and static, so it can reload a form that is already open. The freeze stops the
        // grid redrawing for each added row, and the outer finally unfreezes the form even when a
        // step throws.
        public static void LoadHistory(Form historyForm)
        {
            try
            {
                historyForm.Freeze(true);

                DataTable ht = historyForm.DataSources.DataTables.Item("InsHisData");
                // Clearing first means a repeated call replaces the rows instead of appending
                // duplicates.
                ht.Rows.Clear();

                Recordset rs =
                    (Recordset) ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                var sql = @"SELECT ""U_CreateDate"", ""U_CreateTime"", ""U_DbVer"", ""U_SAPUserID"", ""U_FullServerName"", ""U_DomainUserName"", ""U_ClientArchit"" FROM ""@DORBEFEN_UHIS"" ORDER BY ""U_CreateDate"" DESC, ""U_CreateTime"" DESC";

                try
                {
                    rs.DoQuery(sql);
                    // Row i of the data table is filled from the recordset's current record, and
                    // MoveNext at the end of each pass moves to the next one. With zero records
                    // the loop does not run and the table stays empty.
                    for (int i = 0; i < rs.RecordCount; i++)
                    {
                        ht.Rows.Add(1);
                        ht.SetValue("CreateDate", i, rs.Fields.Item("U_CreateDate").Value);
                        ht.SetValue("CreateTime", i, rs.Fields.Item("U_CreateTime").Value);
                        ht.SetValue("DatabaseVersion", i, rs.Fields.Item("U_DbVer").Value);
                        ht.SetValue("SAPUserID", i, rs.Fields.Item("U_SAPUserID").Value);
                        ht.SetValue("FullServerName", i, rs.Fields.Item("U_FullServerName").Value);
                        ht.SetValue("DomainUserName", i, rs.Fields.Item("U_DomainUserName").Value);
                        ht.SetValue("ClientArchitecture", i, rs.Fields.Item("U_ClientArchit").Value);

                        rs.MoveNext();
                    }
                }
                catch (Exception ex)
                {
                    // After a failure the table keeps any rows added before the error.
                    ExceptionHandler.RegisterError("Trouble querying ProcessForce Installation History", true, ex);
                }
                finally
                {
                    // The recordset COM object is released whether or not the query succeeded.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rs);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                historyForm.Freeze(false);
            }
        }

        private void SetGridColumnTranslation(Grid installHistoryGrid)
        {
            foreach (GridColumn col in installHistoryGrid.Columns)
            {
                var columnUniqueId = col.UniqueID;
                // Only columns that have a mapping entry are retitled.
                if (this.TryGetValue(columnUniqueId))
                {
                    var value = Translation.GetTranslatedColumnName(
                        columnNameToTranslationMessageMapping[columnUniqueId]);
                    // When the translated text starts with "Translation", the column keeps its
                    // existing caption.
                    if (!value.StartsWith("Translation"))
                    {
                        col.TitleObject.Caption = value;
                    }
                }
            }
        }

        private bool TryGetValue(string id)
        {
            return columnNameToTranslationMessageMapping.ContainsKey(id);
        }
    }
}
