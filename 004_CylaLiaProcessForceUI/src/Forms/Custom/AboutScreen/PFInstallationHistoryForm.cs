/*
 * Builds a SAP Business One form that shows installation history in a grid, and fills that grid
 * from a user table. InitializeForm shows the form and replaces grid column captions with
 * translated names where one is found. It then enlarges the form, on a background thread, to at
 * least the original XML width and height. LoadHistory is static and separate: given an open form,
 * it clears the "InsHisData" data table and copies every row of the history query into it, newest
 * date and time first.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using PostSharp.Patterns.Diagnostics;

using SAPbobsCOM;

using SAPbouiCOM;

using CylaLia.Core;
using CylaLia.Core.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;

using CylaLia.ProcessForce.Translations;
using CylaLia.ProcessForce.Data;
using CylaLia.ProcessForce.Data.Database.Tables;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.AboutScreen
{
    [LoadForm("InstallationHistory", @"UI/Forms/Custom/AboutScreen/PFInstallationHistory/PFInstallationHistoryForm.xml", new string[] { "DORBEFEN_InstallationHistory" }, RequiredLicenceType.PF_GENERAL, RequiredLicenceType.PF_GENERAL)]
    class PFInstallationHistoryForm : AbstractFormInitializer
    {
        #region Constructor
        public PFInstallationHistoryForm(Application application) : base(application) { }
        #endregion
        #region InitializeForm
        [Log(Level = Global.CtppLogLevel)]
        public override void InitializeForm(Form form)
        {
            SAPbouiCOM.Grid installHistoryGrid = form.Items.Item("InsHisGrid").Specific;

            form.Settings.MatrixUID = "InsHisGrid";

            form.Visible = true;

            SetGridColumnTranslation(installHistoryGrid);

            // The resize runs on its own thread after a 10 ms pause rather than inside
            // InitializeForm, and any exception from it is swallowed, so a failed resize leaves
            // the form at its current size.
            new Thread(() => {
                try
                {
                    Thread.Sleep(10);
                    form.Freeze(true);
                    try
                    {
                        // Each dimension is raised to the XML value only if smaller: a height of
                        // 300 against an XML height of 450 becomes 450, while 600 stays 600.
                        int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(width, height);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                catch
                {
                }
            }).Start();
        }
        #endregion
        #region LoadHistory
        [Log(Level = Global.CtppLogLevel)]
        public static void LoadHistory(Form historyForm)
        {
            try
            {
                // The form stays frozen for the whole load, and the outer finally unfreezes it
                // even when the data table lookup or the query fails. Errors outside the inner
                // query block are silently swallowed by the outer catch.
                historyForm.Freeze(true);
                DataTable historyData = historyForm.DataSources.DataTables.Item("InsHisData");
                // Clearing first makes repeated calls replace the grid contents instead of
                // appending to them.
                historyData.Rows.Clear();

                Recordset history = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);

                string sql = "SELECT \"U_CreateDate\", \"U_CreateTime\", \"U_DbVer\", \"U_SAPUserID\", \"U_FullServerName\", \"U_DomainUserName\", \"U_ClientArchit\" FROM \"@DORBEFEN_UHIS\" ORDER BY \"U_CreateDate\" DESC, \"U_CreateTime\" DESC";
                try
                {
                    history.DoQuery(sql);
                    // Because the table was just cleared, row index i is always the row added in
                    // this pass; an empty result leaves the table empty.
                    for (int i = 0; i < history.RecordCount; i++)
                    {
                        historyData.Rows.Add();
                        historyData.SetValue("CreateDate", i, history.Fields.Item("U_CreateDate").Value);
                        historyData.SetValue("CreateTime", i, history.Fields.Item("U_CreateTime").Value);
                        historyData.SetValue("DatabaseVersion", i, history.Fields.Item("U_DbVer").Value);
                        historyData.SetValue("SAPUserID", i, history.Fields.Item("U_SAPUserID").Value);
                        historyData.SetValue("FullServerName", i, history.Fields.Item("U_FullServerName").Value);
                        historyData.SetValue("DomainUserName", i, history.Fields.Item("U_DomainUserName").Value);
                        historyData.SetValue("ClientArchitecture", i, history.Fields.Item("U_ClientArchit").Value);
                        history.MoveNext();
                    }
                }
                catch (Exception e)
                {
                    // Rows copied before the failure stay in the table.
                    ExceptionHandler.RegisterError("Trouble querying ProcessForce Installation History", true, e);
                }
                finally
                {
                    // The recordset is released whether or not the query succeeded.
                    Memory.ReleaseComObject(history);
                }

            }
            catch
            {
            }
            finally
            {
                historyForm.Freeze(false);
            }
        }
        #endregion
        #region SetGridColumnTranslation
        // Only columns whose UID is a key in the mapping are touched. A translation beginning with
        // "Translation" is not applied, so the caption from the form layout stays.
        private void SetGridColumnTranslation(SAPbouiCOM.Grid installHistoryGrid)
        {
            foreach (SAPbouiCOM.GridColumn column in installHistoryGrid.Columns)
            {
                string id = column.UniqueID;
                if (TryGetValue(id))
                {
                    string header = Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[id]);
                    if (!header.StartsWith("Translation"))
                    {
                        column.TitleObject.Caption = header;
                    }
                }
            }
        }
        #endregion
        #region TryGetValue
        private bool TryGetValue(string id)
        {
            return columnNameToTranslationMessageMapping.ContainsKey(id);
        }
        #endregion

        // Keys are grid column UIDs, which are also the data table column names written by
        // LoadHistory. Values are translation message keys.
        static Dictionary<string, string> columnNameToTranslationMessageMapping = new Dictionary<string, string>
        {
            { "CreateDate", "PFInstallationHistoryCreateDate" },
            { "CreateTime", "PFInstallationHistoryCreateTime" },
            { "DatabaseVersion", "PFInstallationHistoryDatabaseVersion" },
            { "SAPUserID", "PFInstallationHistorySAPUserID" },
            { "FullServerName", "PFInstallationHistoryFullServerName" },
            { "DomainUserName", "PFInstallationHistoryDomainUserName" },
            { "ClientArchitecture", "PFInstallationHistoryClientArchutecture" }
        };
    }
}
