/*
 * Opens a report that lists the plant maintenance schedules of one managed item in a matrix.
 * InitializeForm freezes the form, fills the valid values of the CreatedBy and Supervisor combo
 * columns, then takes any item code and name handed over through the static External fields. If a
 * code was handed over, it is written into the MiCode and MiName user data sources and
 * LoadPMSchedulesReport is called. That method reads the code back from MiCode, rebuilds the data
 * table from a query and loads the matrix from it. Code that opens this form from another window
 * has to set the static fields before the form is initialized, and each value is used only once.
 */
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Helpers;
using CylaLia.ProcessForce.UI.Events;
using System;
using CylaLia.Core.UI.Forms;
using SAP_Attributes = CylaLia.Core.UI.Attributes;
using SAP_Menus = CylaLia.Core.UI.Menus;
using SAP_CFL = CylaLia.Core.UI.ChooseFromLists;
using SAP_DS = CylaLia.Core.UI.DataSources;
using SAP_Event = CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using SAP_DI = CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.PMSchedulesReport
{
    /// <summary>
    /// The form layout is loaded from the XML file under the listed form type, and the attribute
    /// names the licence types the form requires.
    /// </summary>
    [SAP_Attributes.LoadForm(@"UI/Forms/Custom/PlantMaintenance/PMSchedulesReport/PMSchedulesReportForm.xml", new string[] { @"DORBEFEN_PMSchedReport" }, SAP_Attributes.RequiredLicenceType.PlantMaintenance, SAP_Attributes.RequiredLicenceType.Standard)]
    internal class PMSchedulesReportForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        // These static fields pass values from another window to the next form that initializes.
        // Every instance shares them, and SetExternalData clears them as soon as it reads them.
        public static string ExternalMiCode = "";
        public static string ExternalMiName = "";

        public PMSchedulesReportForm(Application application) : base(application) { }
        // Errors are shown to the user and not rethrown. The finally block makes the form visible
        // and unfreezes it even when filling fails.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The combo columns get their valid values here, before SetExternalData can load
                // any rows into the matrix.
                SetComboBoxes(form);
                SetExternalData(form);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Metoda wypełnia valid valueses dla kolumn combo na macierzy
        /// </summary>
        private void SetComboBoxes(Form form)
        {
            Items items = form.Items;
            try
            {
                // Both lists are dictionaries passed whole to the shared helper, which fills the
                // named matrix column with them.
                Dictionary<string, string> users = MaintenanceOrderTools.GetUsers();
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, Controls.PMSchedulesReportMatrix.Id, Controls.PMSchedulesReportMatrix.Columns.CreatedBy, users);
                Dictionary<string, string> employees = MaintenanceOrderTools.GetEmployees(false);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, Controls.PMSchedulesReportMatrix.Id, Controls.PMSchedulesReportMatrix.Columns.Supervisor, employees);
            }
            finally
            {
                // The Items COM object is released in finally, so it is freed even if a lookup
                // throws.
                SAP_DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Jeżeli formatka została otwarta z innego okna i przekazano dane przez statyczne pole to je uzupełniamy
        /// </summary>
        private void SetExternalData(Form form)
        {
            string miCode = ExternalMiCode;
            string miName = ExternalMiName;
            // Both fields are cleared before the check, so a later opening with no hand-off cannot
            // reuse stale values, and an empty code is discarded too.
            ExternalMiCode = ExternalMiName = "";
            // With no code handed over, the form stays empty until the user picks an item.
            if (string.IsNullOrWhiteSpace(miCode))
                return;

            DataSource dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource managedItemCodeUserDataSource = userDataSources.Item(DataSources.UserDataSources.Header.MiCode);
            UserDataSource managedItemNameUserDataSource = userDataSources.Item(DataSources.UserDataSources.Header.MiName);
            try
            {
                managedItemCodeUserDataSource.ValueEx = miCode;
                managedItemNameUserDataSource.ValueEx = miName;
                // LoadPMSchedulesReport reads the code from the user data source, so the values
                // must be assigned before this call.
                LoadPMSchedulesReport(form);
            }
            catch (Exception ex)
            {
                // A load failure is reported here, so InitializeForm still goes on to show the
                // form.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                SAP_DI.Tools.Memory.ReleaseComObject(managedItemNameUserDataSource, managedItemCodeUserDataSource, userDataSources, dataSources); ;
            }
        }

        /// <summary>
        /// Wypełnienie macierzy
        /// </summary>
        public static void LoadPMSchedulesReport(Form form)
        {
            // This method is public and static, so other code can reload the matrix for any open
            // form of this type. It depends only on the MiCode value already held in the form.
            form.Freeze(true);
            Items items = form.Items;
            Item matrixItem = items.Item(Controls.PMSchedulesReportMatrix.Id);
            Matrix matrix = matrixItem.Specific as Matrix;
            CommonSetting matrixCommonSetting = matrix.CommonSetting;

            DataSource dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            SAPbouiCOM.DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item(DataSources.DataTables.PMSchedulesReport.Id);
            DataRows dataRows = dataTable.Rows;
            UserDataSource managedItemCodeUserDataSource = userDataSources.Item(DataSources.UserDataSources.Header.MiCode);
            UserDataSource managedItemNameUserDataSource = userDataSources.Item(DataSources.UserDataSources.Header.MiName);
            try
            {
                // The item code is taken from the user data source and not from the static fields,
                // so it reflects whatever value the form currently holds.
                string selectedMICode = managedItemCodeUserDataSource.ValueEx;
                
                // Old rows are always removed first, so an empty code leaves an empty matrix after
                // LoadFromDataSourceEx.
                dataRows.Clear();
                if (!string.IsNullOrWhiteSpace(selectedMICode))
                {
                    // The using block disposes the recordset after the loop, and also when a
                    // SetValue call throws.
                    using (CTRecordset recordset = Query.PlantMaintenanceQueries.GetPMSchedulesForReport("", selectedMICode))
                        for (int n = recordset.RecordCount, i = 0; i < n; i++)
                        {
                            // A row is marked out of service when either the schedule flag or the
                            // line flag equals "Y".
                            bool LineOutOfService = recordset.Fields.Item("PMOutOfService").Value.ToString() == "Y" 
                                || recordset.Fields.Item("LineOutOfService").Value.ToString() == "Y";
                            //pobranie dat
                            DateTime startDate = recordset.Fields.Item("U_StartingDate").Value;
                            // The time is stored as an integer in hours-and-minutes form, for
                            // example 930 or 1405.
                            int startTime = recordset.Fields.Item("U_StartingTime").Value;
                            DateTime deactDate = recordset.Fields.Item("U_DeactivatedDate").Value,
                                        wartosc_null = new DateTime(2000, 1, 1);
                            // A date counts as set only when it is later than wartosc_null. For
                            // any other date the matching cells stay empty.
                            bool dialogShouldBeChecked = startDate.CompareTo(wartosc_null) > 0;
                            bool betweenDatesCheckbox = deactDate.CompareTo(wartosc_null) > 0;
                            dataRows.Add();
                            // Row index i matches the row just added because the rows were cleared
                            // before the loop. RowNo is 1-based, so row 0 shows 1.
                            dataTable.SetValue(DataSources.DataTables.PMSchedulesReport.Columns.RowNo, i, i + 1);
                            dataTable.SetValue(DataSources.DataTables.PMSchedulesReport.Columns.PMSchedule, i, recordset.Fields.Item("Code").Value);
                            dataTable.SetValue(DataSources.DataTables.PMSchedulesReport.Columns.SchLnCode, i, recordset.Fields.Item("U_LineCode").Value);
                            dataTable.SetValue(DataSources.DataTables.PMSchedulesReport.Columns.PMSchScope, i, recordset.Fields.Item("U_PMScope").Value);
                            dataTable.SetValue(DataSources.DataTables.PMSchedulesReport.Columns.OutOfServ, i, LineOutOfService ? "Y" : "N");
                            dataTable.SetValue(DataSources.DataTables.PMSchedulesReport.Columns.Supervisor, i, recordset.Fields.Item("U_Supervisor").Value);
                            dataTable.SetValue(DataSources.DataTables.PMSchedulesReport.Columns.CreatedBy, i, recordset.Fields.Item("UserSign").Value);
                            if (dialogShouldBeChecked)
                            {
                                dataTable.SetValue(DataSources.DataTables.PMSchedulesReport.Columns.StartDate, i, startDate);
                                // The time is split into hours and two-digit minutes. For example,
                                // 930 gives 930/100 = 9 and 930%100 = 30, which shows as "9:30",
                                // and 1405 shows as "14:05".
                                dataTable.SetValue(DataSources.DataTables.PMSchedulesReport.Columns.StartTime, i, $"{startTime / 100}:{startTime % 100:00}");
                            }
                            if (betweenDatesCheckbox)
                                dataTable.SetValue(DataSources.DataTables.PMSchedulesReport.Columns.DeactDate, i, deactDate);
                            // Without MoveNext, every row would repeat the first record.
                            recordset.MoveNext();
                        }
                }
                // The matrix is refreshed from the data table even when no rows were added, so an
                // earlier result is cleared from the screen.
                matrix.LoadFromDataSourceEx(true);
            }
            finally
            {
                form.Freeze(false);
                // There is no catch block here, so exceptions reach the caller, for example the
                // catch in SetExternalData. The form is still unfrozen and every COM object
                // acquired above is released.
                SAP_DI.Tools.Memory.ReleaseComObject(managedItemNameUserDataSource, managedItemCodeUserDataSource, dataRows, dataTable, dataTables, userDataSources, dataSources, matrixCommonSetting, matrix, matrixItem, items);
            }
        }

        // These IDs must match the item and column UIDs in the form XML.
        internal class Controls
        {
            internal class Header
            {
            }

            internal class PMSchedulesReportMatrix
            {
                public const string Id = "PMSchRpMtx";

                internal class Columns
                {
                    public const string CreatedBy = "CreatedBy";
                    public const string Supervisor = "Supervisor";
                }
            }
        }

        // These IDs name the user data sources and the data table defined in the form XML.
        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header
                {
                    public const string MiCode = "MiCode";
                    public const string MiName = "MiName";
                }
            }

            internal class DataTables
            {
                internal class PMSchedulesReport
                {
                    public const string Id = "PMSchRepDt";

                    /// <summary>
                    /// The column names must match the data table columns that the matrix columns
                    /// are bound to in the XML, or SetValue fails.
                    /// </summary>
                    internal class Columns
                    {
                        public const string RowNo = "RowNo";
                        public const string PMSchedule = "PMSchedule";
                        public const string SchLnCode = "SchLnCode";
                        public const string PMSchScope = "PMSchScope";
                        public const string OutOfServ = "OutOfServ";
                        public const string Supervisor = "Supervisor";
                        public const string CreatedBy = "CreatedBy";
                        public const string StartDate = "StartDate";
                        public const string StartTime = "StartTime";
                        public const string DeactDate = "DeactDate";
                    }
                }
            }
        }

        // This container is empty, and no choose-from-list IDs are defined for the header.
        internal class ChooseFromLists
        {
            internal class Header
            {
            }
        }
    }
}
