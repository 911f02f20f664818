/*
 * Loads inspection checkpoint results for one maintenance item into a form's matrix, filtered by
 * the form's user data sources, and tracks which rows the user has since edited.
 * LoadInspectionResults builds SQL filter fragments, fills the "InspResDt" data table and stores a
 * snapshot of every loaded row as CheckpointData in a static dictionary keyed by the form's
 * UniqueID. SetModifiedRows and SetModifiedRow later re-read rows, compare them with that snapshot
 * and write "Y" or "N" into the "Update" column. SetFormMode then picks update or OK mode from
 * those flags. The change-tracking methods do nothing for a form until LoadInspectionResults has
 * stored a snapshot for it.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UpdateManager.Operations.FormType.Services.Contracts;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.Validation;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Events.Common.PlantMaintenance;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionResults
{
    public class InspectionResultsTools
    {
        /// <summary>
        /// One matrix row reduced to its keys (MO document entry and checkpoint line) and the
        /// fields the user can change, used to detect edits against the loaded snapshot.
        /// </summary>
        public class CheckpointData
        {
            public int MoDocNumber { get; set; }
            public int MoCheckpointLineNumber { get; set; }
            public ConfidenceRating ConfidenceRatingValue { get; set; }
            public double Value { get; set; }
            public string Finding { get; set; }
            public bool Completed { get; set; }
            public bool Updated { get; set; }

            public CheckpointData(int moDocNumber, int moCheckpointLineNumber, string confidenceRatingValue, double value, string finding, bool completed)
            {
                MoDocNumber = moDocNumber;
                MoCheckpointLineNumber = moCheckpointLineNumber;
                // The table holds the rating as text, so it is converted to the enum here, and
                // Equals compares the converted values.
                ConfidenceRatingValue = ConfidenceRatingConverter.Convert(confidenceRatingValue);
                Value = value;
                Finding = finding;
                Completed = completed;
                Updated = false;
            }

            /// <summary>
            /// Compares keys and editable fields; Updated is excluded, so the flag never affects
            /// whether a row counts as changed.
            /// </summary>
            public override bool Equals(object obj)
            {
                CheckpointData p = obj as CheckpointData;

                if (p == null)
                {
                    return false;
                }
                // Value uses exact double equality and Finding uses ordinal string equality, so
                // retyping the same number or text matches, but any other difference marks the row
                // as changed.
                return (MoDocNumber == p.MoDocNumber) && (MoCheckpointLineNumber == p.MoCheckpointLineNumber) && (ConfidenceRatingValue == p.ConfidenceRatingValue) && (Value == p.Value) && (Finding == p.Finding) && (Completed == p.Completed);
            }
        }

        /// <summary>
        /// Holds the rows of the most recent load for each form, keyed by form UniqueID; each
        /// LoadInspectionResults call replaces the list for its form.
        /// </summary>
        internal static Dictionary<string, List<CheckpointData>> InspectionResultsData = new Dictionary<string, List<CheckpointData>>();

        /// <summary>
        /// Doubles single quotes so the text can sit inside an N'...' literal, for example O'Neil
        /// becomes O''Neil; a null stays null, which string.Format renders as empty.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return (value == null) ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// rowNumber is a zero-based data table index. MoDocEntry is parsed with int.Parse, so a
        /// non-numeric value throws FormatException. Completed is true only for exactly "Y"; any
        /// other value, including blank, gives false.
        /// </summary>
        internal static CheckpointData GetCheckpointData(SAPbouiCOM.DataTable dataTable, int rowNumber)
        {
            int moDocNumber = int.Parse(dataTable.GetValue("MoDocEntry", rowNumber));
            int moCheckpointLineNumber = dataTable.GetValue("CheckpointLineNum", rowNumber);
            string confidenceRatingValue = dataTable.GetValue("ConfidenceRating", rowNumber).ToString();
            double value = dataTable.GetValue("Value", rowNumber);
            string finding = dataTable.GetValue("Finding", rowNumber).ToString();
            bool completed = (dataTable.GetValue("Completed", rowNumber).ToString() == "Y") ? true : false;
            return new CheckpointData(moDocNumber, moCheckpointLineNumber, confidenceRatingValue, value, finding, completed);
        }

        /// <summary>
        /// Re-flags every row: edits are flushed from the matrix into the table, each row is
        /// compared with the snapshot, "Update" is set, and the table is loaded back so the flags
        /// show.
        /// </summary>
        internal static void SetModifiedRows(SAPbouiCOM.Form form)
        {
            if (InspectionResultsData.ContainsKey(form.UniqueID))
            {
                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item item = items.Item("InspResMtx");
                SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.DataSource dataSource = form.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
                SAPbouiCOM.DataTable dataTable = dataTables.Item("InspResDt");
                SAPbouiCOM.DataRows dataRows = dataTable.Rows;

                try
                {
                    form.Freeze(true);
                    List<CheckpointData> data = InspectionResultsData[form.UniqueID];
                    // Without this flush the table would still hold the values from before the
                    // user's edits, and no change would be detected.
                    matrix.FlushToDataSource();
                    int rows = dataRows.Count;
                    for (int i = 0; i < rows; i++)
                    {
                        CheckpointData checkpointData = GetCheckpointData(dataTable, i);
                        // Exists searches the whole snapshot, so a row is unflagged if any stored
                        // entry equals it. For example, if Value goes from 5 to 5.5, the row
                        // becomes "Y", and setting it back to 5 makes it "N" again.
                        bool update = !data.Exists(x => x.Equals(checkpointData));
                        dataTable.SetValue("Update", i, (update) ? "Y" : "N");
                    }
                    // Pushes the new "Update" values back into the matrix so they are displayed.
                    matrix.LoadFromDataSourceEx();
                    // Runs after the flags are written, because the mode is derived from them.
                    SetFormMode(form);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataRows, dataTable, dataTables, userDataSources, dataSource, matrix, item, items);
                }
            }
        }

        /// <summary>
        /// Single-row version of SetModifiedRows for the row the user just edited. rowNumber is the
        /// matrix's one-based row, so row 1 maps to table index 0.
        /// </summary>
        internal static void SetModifiedRow(SAPbouiCOM.Form form, int rowNumber)
        {
            if (InspectionResultsData.ContainsKey(form.UniqueID))
            {
                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item item = items.Item("InspResMtx");
                SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.DataSource dataSource = form.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
                SAPbouiCOM.DataTable dataTable = dataTables.Item("InspResDt");


                try
                {
                    form.Freeze(true);
                    List<CheckpointData> data = InspectionResultsData[form.UniqueID];
                    matrix.FlushToDataSource();
                    CheckpointData checkpointData = GetCheckpointData(dataTable, rowNumber - 1);
                    bool update = !data.Exists(x => x.Equals(checkpointData));
                    dataTable.SetValue("Update", rowNumber - 1, (update) ? "Y" : "N");
                    matrix.LoadFromDataSourceEx();
                    SetFormMode(form);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable, dataTables, userDataSources, dataSource, matrix, item, items);
                }
            }
        }
        /// <summary>
        /// Switches the form to update mode if at least one row has "Update" = "Y", and to OK mode
        /// when no row does, so the form only offers an update while an edited row differs from its
        /// snapshot.
        /// </summary>
        internal static void SetFormMode(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("InspResMtx");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;

            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DataTable dataTable = dataTables.Item("InspResDt");
            SAPbouiCOM.DataRows dataRows = dataTable.Rows;

            try
            {
                form.Freeze(true);
                // Flushes the matrix first so the loop reads the current "Update" values rather
                // than stale table contents.
                matrix.FlushToDataSource();
                bool update = false;
                int rows = dataRows.Count;
                for (int i = 0; i < rows; i++)
                {
                    // The loop stops at the first flagged row, because one is enough to require
                    // update mode.
                    if (dataTable.GetValue("Update", i) == "Y")
                    {
                        update = true;
                        break;
                    }
                }
                form.Mode = (update) ? SAPbouiCOM.BoFormMode.fm_UPDATE_MODE : SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataRows, dataTable, dataTables, userDataSources, dataSource, matrix, item, items);
            }
        }

        /// <summary>
        /// Reads the filter fields, queries either full rows or only a row count for the
        /// maintenance item in MiCode, fills the table and matrix, and replaces this form's
        /// snapshot.
        /// </summary>
        public static void LoadInspectionResults(SAPbouiCOM.Form form)
        {
            form.Freeze(true);
            // A reload discards unsaved edits, so a pending update mode is dropped before the rows
            // are replaced.
            if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
            {
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("InspResMtx");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.Item dateFrItem = items.Item("DateFrTbx");
            SAPbouiCOM.EditText dateFrEditText = dateFrItem.Specific as SAPbouiCOM.EditText;
            SAPbouiCOM.Item dateToItem = items.Item("DateToTbx");
            SAPbouiCOM.EditText dateToEditText = dateToItem.Specific as SAPbouiCOM.EditText;

            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DataTable dataTable = dataTables.Item("InspResDt");
            SAPbouiCOM.DataRows dataRows = dataTable.Rows;

            SAPbouiCOM.UserDataSource miCodeDataSource = userDataSources.Item("MiCode");
            SAPbouiCOM.UserDataSource miNamedataSource = userDataSources.Item("MiName");
            SAPbouiCOM.UserDataSource checkTypeDataSource = userDataSources.Item("CheckpType");
            SAPbouiCOM.UserDataSource confRatingDataSource = userDataSources.Item("ConfRating");
            SAPbouiCOM.UserDataSource statusDataSource = userDataSources.Item("Status");
            SAPbouiCOM.UserDataSource aspectFrDataSource = userDataSources.Item("AspctFr");
            SAPbouiCOM.UserDataSource aspectToDataSource = userDataSources.Item("AspctTo");
            SAPbouiCOM.UserDataSource pointTypeFrDataSource = userDataSources.Item("PntTypeFr");
            SAPbouiCOM.UserDataSource pointTypeToDataSource = userDataSources.Item("PntTypeTo");
            SAPbouiCOM.UserDataSource aspectPointFrDataSource = userDataSources.Item("AspPntFr");
            SAPbouiCOM.UserDataSource aspectPointToDataSource = userDataSources.Item("AspPntTo");
            SAPbouiCOM.UserDataSource dateFrDataSource = userDataSources.Item("DateFr");
            SAPbouiCOM.UserDataSource dateToDataSource = userDataSources.Item("DateTo");
            SAPbouiCOM.UserDataSource showEntriesDataSource = userDataSources.Item("ShowEnt");
            SAPbouiCOM.UserDataSource noOfEntriesDataSource = userDataSources.Item("NoOfEnt");
            try
            {
                string miCode = miCodeDataSource.ValueEx;
                // Each fragment starts with "and" and is appended to the query's existing WHERE
                // clause. Text values are escaped and written as N'...' literals.
                List<string> conditions = new List<string>();
                if (!string.IsNullOrWhiteSpace(checkTypeDataSource.ValueEx)) { conditions.Add(string.Format("and MTR2.\"U_Type\"=N'{0}'", EscapeSqlValue(checkTypeDataSource.ValueEx))); }
                if (!string.IsNullOrWhiteSpace(confRatingDataSource.ValueEx)) { conditions.Add(string.Format("and MTR2.\"U_ConfidenceRating\"=N'{0}'", EscapeSqlValue(confRatingDataSource.ValueEx))); }
                // The status value is not inserted into the SQL; only "Y" selects completed
                // checkpoints, and any other non-blank value selects the rest. A null U_Completed
                // counts as "N".
                if (!string.IsNullOrWhiteSpace(statusDataSource.ValueEx)) { conditions.Add(string.Format("and COALESCE(MTR2.\"U_Completed\", N'N'){0}N'Y'", (statusDataSource.ValueEx == "Y") ? "=" : "<>")); }
                // From and To bounds are inclusive text comparisons, and either one can be given
                // alone to leave that side of the range open.
                if (!string.IsNullOrWhiteSpace(aspectFrDataSource.ValueEx)) { conditions.Add(string.Format("and MIT6.\"U_Aspect\">=N'{0}'", EscapeSqlValue(aspectFrDataSource.ValueEx))); }
                if (!string.IsNullOrWhiteSpace(aspectToDataSource.ValueEx)) { conditions.Add(string.Format("and MIT6.\"U_Aspect\"<=N'{0}'", EscapeSqlValue(aspectToDataSource.ValueEx))); }
                if (!string.IsNullOrWhiteSpace(pointTypeFrDataSource.ValueEx)) { conditions.Add(string.Format("and MIT6.\"U_PointType\">=N'{0}'", EscapeSqlValue(pointTypeFrDataSource.ValueEx))); }
                if (!string.IsNullOrWhiteSpace(pointTypeToDataSource.ValueEx)) { conditions.Add(string.Format("and MIT6.\"U_PointType\"<=N'{0}'", EscapeSqlValue(pointTypeToDataSource.ValueEx))); }
                if (!string.IsNullOrWhiteSpace(aspectPointFrDataSource.ValueEx)) { conditions.Add(string.Format("and MTR2.\"U_AspectPointId\">=N'{0}'", EscapeSqlValue(aspectPointFrDataSource.ValueEx))); }
                if (!string.IsNullOrWhiteSpace(aspectPointToDataSource.ValueEx)) { conditions.Add(string.Format("and MTR2.\"U_AspectPointId\"<=N'{0}'", EscapeSqlValue(aspectPointToDataSource.ValueEx))); }
                // The dates are read from the edit texts and then copied into the DateFr and
                // DateTo data sources.
                string dateFr = dateFrEditText.Value;
                string dateTo = dateToEditText.Value;
                if (!string.IsNullOrWhiteSpace(dateFr))
                {
                    dateFrDataSource.ValueEx = dateFr;
                    // The edit text value must be yyyyMMdd, or ParseExact throws and the catch
                    // below reports it. The date is then rewritten as dd-MM-yyyy for the subquery
                    // helper.
                    DateTime dateFrDt = DateTime.ParseExact(dateFr, "yyyyMMdd", null);
                    // Filters on the last update date, or on the creation date when the record was
                    // never updated.
                    conditions.Add(string.Format("and COALESCE(OIRD.\"UpdateDate\", OIRD.\"CreateDate\")>={0}", QualityControlQueries.QualityControlTestsCreationWizardDateConditionSubQuery(dateFrDt.ToString("dd-MM-yyyy"))));
                }
                if (!string.IsNullOrWhiteSpace(dateTo))
                {
                    dateToDataSource.ValueEx = dateTo;
                    DateTime dateToDt = DateTime.ParseExact(dateTo, "yyyyMMdd", null);
                    conditions.Add(string.Format("and COALESCE(OIRD.\"UpdateDate\", OIRD.\"CreateDate\")<={0}", QualityControlQueries.QualityControlTestsCreationWizardDateConditionSubQuery(dateToDt.ToString("dd-MM-yyyy"))));
                }
                // "Y" loads every matching row; any other value runs the count query and leaves
                // the matrix empty.
                bool showEntries = (showEntriesDataSource.ValueEx == "Y");
                // The rows are cleared before querying, so a blank MiCode or a count-only load
                // leaves the matrix empty.
                dataRows.Clear();
                List<CheckpointData> data = new List<CheckpointData>();
                // With no MiCode, no query runs and an empty snapshot is stored, so every row
                // edited later compares as changed only against nothing.
                if (!string.IsNullOrWhiteSpace(miCode))
                {
                    QueryManager queryManager = new QueryManager();
                    // Joins the fragments with spaces after a leading space; with no filters, only
                    // a space is appended.
                    string condition = string.Format(" {0}", string.Join(" ", conditions));
                    // The resource text takes the maintenance-item code as its parameter @MiCode.
                    // The filter fragments are appended after it, and each one starts with "and",
                    // so the query text has to end in a WHERE clause they can extend.
                    queryManager.CommandText = ((showEntries) ? InspectionResultsResources.GetInspectionResultsData : InspectionResultsResources.GetInspectionResultsCount) + condition;
                    queryManager.AddParameter("MiCode", miCode);
                    using (var recordset = queryManager.Execute())
                    {
                        // This count also sets the number of matrix rows, one table row per
                        // record.
                        int count = recordset.RecordCount;
                        if (showEntries)
                        {
                            // Shows how many rows were loaded.
                            noOfEntriesDataSource.ValueEx = count.ToString();
                            data.Clear();
                            for (int i = 0; i < count; i++)
                            {
                                dataRows.Add();
                                // RowNo is one-based for display, while the table index i is
                                // zero-based.
                                dataTable.SetValue("RowNo", i, i + 1);
                                dataTable.SetValue("Date", i, recordset.Fields.Item("Date").Value);
                                int time = recordset.Fields.Item("Time").Value;
                                // Time arrives as an integer of the form HHMM, so 930 becomes
                                // "9:30" and 1405 becomes "14:05".
                                dataTable.SetValue("Time", i, string.Format("{0}:{1:00}", time / 100, time % 100));
                                dataTable.SetValue("CheckpointLineNum", i, recordset.Fields.Item("CheckpointLineNum").Value);
                                dataTable.SetValue("CheckPointCode", i, recordset.Fields.Item("CheckPointCode").Value);
                                dataTable.SetValue("CheckPointType", i, recordset.Fields.Item("CheckPointType").Value);
                                dataTable.SetValue("CheckScope", i, recordset.Fields.Item("CheckScope").Value);
                                dataTable.SetValue("AspectPoint", i, recordset.Fields.Item("AspectPoint").Value);
                                dataTable.SetValue("AspectPointDecription", i, recordset.Fields.Item("AspectPointDecription").Value);
                                dataTable.SetValue("Aspect", i, recordset.Fields.Item("Aspect").Value);
                                dataTable.SetValue("AspectDecription", i, recordset.Fields.Item("AspectDecription").Value);
                                dataTable.SetValue("Point", i, recordset.Fields.Item("Point").Value);
                                dataTable.SetValue("PointDecription", i, recordset.Fields.Item("PointDecription").Value);
                                dataTable.SetValue("PointType", i, recordset.Fields.Item("PointType").Value);
                                dataTable.SetValue("PointTypeDecription", i, recordset.Fields.Item("PointTypeDecription").Value);
                                dataTable.SetValue("ConfidenceRating", i, recordset.Fields.Item("ConfidenceRating").Value);
                                dataTable.SetValue("NominalValue", i, recordset.Fields.Item("NominalValue").Value);
                                dataTable.SetValue("Value", i, recordset.Fields.Item("Value").Value);
                                dataTable.SetValue("UoM", i, recordset.Fields.Item("UoM").Value);
                                dataTable.SetValue("Finding", i, recordset.Fields.Item("Finding").Value);
                                dataTable.SetValue("MoDocEntry", i, recordset.Fields.Item("MoDocEntry").Value);
                                dataTable.SetValue("MoDocNum", i, string.Format("{0}", recordset.Fields.Item("MoDocNum").Value));
                                dataTable.SetValue("InspDocument", i, recordset.Fields.Item("InspectionDocument").Value);
                                dataTable.SetValue("MESIPCode", i, recordset.Fields.Item("MESIPCode").Value);
                                dataTable.SetValue("Status", i, recordset.Fields.Item("Status").Value);
                                dataTable.SetValue("Completed", i, recordset.Fields.Item("Completed").Value);

                                // The snapshot is taken only after every column of row i is set,
                                // so it reads the database values back through the same path later
                                // comparisons use.
                                data.Add(GetCheckpointData(dataTable, i));
                                // Advances the recordset in step with i, so record i fills row i.
                                recordset.MoveNext();
                            }
                        }
                        else
                        {
                            // The count query returns a single row with a Count column, and its
                            // value is shown as the number of entries.
                            noOfEntriesDataSource.ValueEx = string.Format("{0}", recordset.Fields.Item("Count").Value);
                        }
                    }
                }
                // Refreshes the matrix from the table, empty or filled.
                matrix.LoadFromDataSourceEx(true);
                // Replaces the snapshot so later change checks compare against this load.
                if (InspectionResultsData.ContainsKey(form.UniqueID))
                {
                    InspectionResultsData[form.UniqueID] = data;
                }
                else
                {
                    InspectionResultsData.Add(form.UniqueID, data);
                }
            }
            catch (Exception ex)
            {
                // Errors, such as a bad date format or a failed query, are shown to the user
                // instead of being rethrown to the caller.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // Releases every COM wrapper obtained above, whether the load succeeded or failed.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(noOfEntriesDataSource, showEntriesDataSource, dateToDataSource, dateFrDataSource, aspectPointToDataSource, aspectPointFrDataSource, pointTypeToDataSource, pointTypeFrDataSource, aspectToDataSource, aspectFrDataSource, statusDataSource, confRatingDataSource, checkTypeDataSource, miNamedataSource, miCodeDataSource, dataRows, dataTable, dataTables, userDataSources, dataSource, dateToEditText, dateToItem, dateFrEditText, dateFrItem, matrix, item, items);
            }
        }
    }
}
