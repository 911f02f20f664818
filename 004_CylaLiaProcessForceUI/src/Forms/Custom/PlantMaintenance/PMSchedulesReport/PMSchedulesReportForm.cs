/*
 * Shows PM schedule lines for one item code by filling a data table that feeds a matrix.
 * Initialization freezes the form, loads user and employee choices into two matrix combo columns,
 * and then applies an item code and name passed in through two static fields. If a code was
 * passed, it goes into the MiCode and MiName user data sources and the report is loaded.
 * LoadPMSchedulesReport reads MiCode back from the form, so that source must be set before it
 * runs. Each report row comes from one recordset record, with an out-of-service flag and start and
 * deactivation values worked out per row.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.EventArgs;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Queries;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.PMSchedulesReport
{
    /// <summary>
    /// The form loads only when both the PlantMaintenance and Production licence types listed here
    /// are satisfied.
    /// </summary>
    [LoadForm("DORBEFEN_PMSchedReport", "UI/Forms/Custom/PlantMaintenance/PMSchedulesReport/PMSchedulesReportForm.xml", new[] { "DORBEFEN_PMSchedReport" }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.Production)]
    internal class PMSchedulesReportForm : AbstractFormInitializer
    {
        internal class Controls
        {
            internal class Header { }

            internal class PMSchedulesReportMatrix
            {
                internal class Columns { }
            }
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header { }
            }

            internal class DataTables
            {
                internal class PMSchedulesReport
                {
                    internal class Columns { }
                }
            }
        }

        internal class ChooseFromLists
        {
            internal class Header { }
        }

        #region Constructors

        public PMSchedulesReportForm(Application application) : base(application)
        { }

        #endregion
        // Any error during setup is reported through the exception handler instead of being
        // thrown, and the form is still shown and unfrozen afterwards.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                SetComboBoxes(form);
                SetExternalData(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // These run in finally, so a failed combo or data load never leaves the form
                // hidden or frozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Both combo sources fill columns of the report matrix, not header fields, so the
        // CreatedBy and Supervisor cells display names for the stored codes.
        private void SetComboBoxes(Form form)
        {
            Items items = form.Items;
            try
            {
                Dictionary<string, string> users = MaintenanceOrderTools.GetUsers();
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "PMSchRpMtx", "CreatedBy", users);

                // Passing addEmpty false means the supervisor column offers no blank choice.
                Dictionary<string, string> employees = MaintenanceOrderTools.GetEmployees(addEmpty: false);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "PMSchRpMtx", "Supervisor", employees);
            }
            finally
            {
                Tools.Memory.ReleaseComObject(items);
            }
        }

        #region User data source methods

        private static string ExternalMiCode = "";
        private static string ExternalMiName = "";

        private void SetExternalData(Form form)
        {
            // The static values are copied and then cleared at once, so a later opening of the
            // form starts empty unless new values are set first.
            string miCode = ExternalMiCode;
            string miName = ExternalMiName;
            ExternalMiCode = ExternalMiName = "";

            // With no item code the form opens with an empty matrix and no query runs.
            if (string.IsNullOrWhiteSpace(miCode)) return;

            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource dsUsDs = userDataSources.Item("MiCode");
            UserDataSource dsUdDs = userDataSources.Item("MiName");

            try
            {
                dsUsDs.ValueEx = miCode;
                dsUdDs.ValueEx = miName;

                // This must come after the user data sources are set, because the loader takes the
                // item code from MiCode rather than from a parameter.
                LoadPMSchedulesReport(form);
            }
            catch
            {
                throw;
            }
            finally
            {
                Tools.Memory.ReleaseComObject(dsUdDs, dsUsDs, userDataSources, dataSource);
            }
        }

        #endregion

        // Public and static, so it can be called again with any form that has the PMSchRpMtx
        // matrix, the PMSchRepDt table and the MiCode source.
        public static void LoadPMSchedulesReport(Form form)
        {
            form.Freeze(true);

            Items items = form.Items;
            Item itmMatrix = items.Item("PMSchRpMtx");
            Matrix mtxReport = itmMatrix.Specific as Matrix;
            CommonSetting matrixStyle = mtxReport.CommonSetting;
            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            DataTables dataTables = dataSource.DataTables;
            DataTable dtReport = dataTables.Item("PMSchRepDt");
            DataRows dtRows = dtReport.Rows;
            UserDataSource dsUsMiCode = userDataSources.Item("MiCode");
            UserDataSource dsUsMiName = userDataSources.Item("MiName");

            try
            {
                string miCode = dsUsMiCode.ValueEx;

                // The table is cleared first, so a blank code leaves an empty matrix and a reload
                // never keeps rows from the last run.
                dtRows.Clear();

                if (!string.IsNullOrWhiteSpace(miCode))
                {
                    using (CTRecordset resInservices = Query.PlantMaintenanceQueries.GetPMSchedulesForReport("", miCode))
                    {
                        int cntInSert = resInservices.RecordCount;
                        for (int i = 0; i < cntInSert; i++)
                        {
                            // A row counts as out of service when either the schedule or its line
                            // is flagged "Y".
                            bool outOfServiceEquipment = resInservices.Fields.Item("PMOutOfService").Value.ToString() == "Y"
                                || resInservices.Fields.Item("LineOutOfService").Value.ToString() == "Y";

                            DateTime startTime = resInservices.Fields.Item("U_StartingDate").Value;
                            int startTimeInt = resInservices.Fields.Item("U_StartingTime").Value;
                            DateTime stableTime = resInservices.Fields.Item("U_DeactivatedDate").Value;
                            // Dates not later than 1 January 2000 count as not set, so their start
                            // and deactivation cells stay blank.
                            DateTime firstDate = new DateTime(2000, 1, 1);

                            bool startsSignaled = startTime > firstDate;
                            bool deactivationSignaled = stableTime > firstDate;

                            // One row is added per record, so row i in the table matches record i,
                            // and RowNo shows that index plus one.
                            dtRows.Add(1);
                            dtReport.SetValue("RowNo", i, i + 1);
                            dtReport.SetValue("PMSchedule", i, resInservices.Fields.Item("Code").Value);
                            dtReport.SetValue("SchLnCode", i, resInservices.Fields.Item("U_LineCode").Value);
                            dtReport.SetValue("PMSchScope", i, resInservices.Fields.Item("U_PMScope").Value);
                            dtReport.SetValue("OutOfServ", i, outOfServiceEquipment ? "Y" : "N");
                            dtReport.SetValue("Supervisor", i, resInservices.Fields.Item("U_Supervisor").Value);
                            dtReport.SetValue("CreatedBy", i, resInservices.Fields.Item("UserSign").Value);

                            if (startsSignaled)
                            {
                                dtReport.SetValue("StartDate", i, startTime);
                                // The integer time holds hours times 100 plus minutes; for example
                                // 930 becomes "9:30" and 1405 becomes "14:05".
                                dtReport.SetValue("StartTime", i, string.Format("{0}:{1:00}", startTimeInt / 100, startTimeInt % 100));
                            }

                            if (deactivationSignaled)
                            {
                                dtReport.SetValue("DeactDate", i, stableTime);
                            }

                            // Advancing here is what moves the loop through the recordset, since
                            // the loop uses only the record count.
                            resInservices.MoveNext();
                        }
                    }
                }

                // The matrix is refreshed even when no query ran, so a cleared table shows up as
                // an empty matrix.
                mtxReport.LoadFromDataSourceEx(true);
            }
            finally
            {
                form.Freeze(false);
                // Every COM wrapper taken from the form in this method is released here, whether
                // the load succeeded or failed.
                Tools.Memory.ReleaseComObject(dsUsMiName, dsUsMiCode, dtRows, dtReport, dataTables, userDataSources, dataSource, matrixStyle, mtxReport, itmMatrix, items);
            }
        }
    }
}
