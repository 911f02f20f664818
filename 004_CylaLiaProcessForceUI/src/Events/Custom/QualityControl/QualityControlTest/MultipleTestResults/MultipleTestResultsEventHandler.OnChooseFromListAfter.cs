/*
 * Handles the after-event of a choose-from-list pick on the multiple test results matrix. When the
 * pick comes from the reference code list or the inspector code list, it writes the chosen code
 * into the "Data" data table row matching the event row. It then fills a blank date or time with
 * the company date or time and calls AddNewLine. Finally it reloads the matrix, recolours rows and
 * recomputes statistics. The form stays frozen while this runs, and the COM objects obtained at
 * the start are released in the finally block whatever happens.
 */
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.QualityControl.QualityControlTest.MultipleTestResults;
using CylaLia.Core.UI.Attributes;
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    internal partial class MultipleTestResultsEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            DataSource dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource UserDataSourceRefCode = userDataSources.Item("RefCode");
            DataTables dataTables = dataSources.DataTables;
            SAPbouiCOM.DataTable DataTable = dataTables.Item("Data");
            DataRows DataRows = DataTable.Rows;
            Items Items = form.Items;
            Item Item = Items.Item("DataMtx");
            Matrix DataMatrix = Item.Specific as Matrix;
            CommonSetting CommonSetting = DataMatrix.CommonSetting;
            ChooseFromListEvent CFL_Event = itemEvent.CFL_Event;
            SAPbouiCOM.DataTable SelectedObjects = CFL_Event.SelectedObjects;
            try
            {
                form.Freeze(true);

                // Read before the table is touched, so AddNewLine receives whether the header
                // RefCode field held a value at the moment of the pick.
                bool HasValue = (!string.IsNullOrEmpty(UserDataSourceRefCode.ValueEx));

                // A closed or cancelled list yields no selection, in which case nothing changes.
                if (SelectedObjects != null)
                {
                    if (CFL_Event.ChooseFromListUID == "CFL_ReferenceCode")
                    {
                        // Only the first selected row is used, even if the list allowed several.
                        string WordCode = SelectedObjects.GetValue("U_WordCode", 0).ToString();
                        string WordName = SelectedObjects.GetValue("U_WordName", 0).ToString();

                        if (!string.IsNullOrEmpty(WordCode))
                        {
                            // Flushing first keeps the user's unsaved matrix edits in the data
                            // table; without it the reload below would overwrite them. The matrix
                            // row is 1-based and the table 0-based, so matrix row 3 writes table
                            // index 2.
                            DataMatrix.FlushToDataSource();
                            DataTable.SetValue("RefCode", itemEvent.Row - 1, WordCode);
                            DataTable.SetValue("RefName", itemEvent.Row - 1, WordName);

                            dynamic DateValue = DataTable.GetValue("Date", itemEvent.Row - 1);
                            // A null value, DateTime.MinValue or MaxValue, or a value whose text
                            // starts with 1899-12-30 all count as no date. In that case the
                            // company date is written as yyyyMMdd.
                            if (DateValue == null || DateValue == DateTime.MinValue || DateValue == DateTime.MaxValue || DateValue.ToString().Substring(0, 10) == "1899-12-30")
                            {
                                DataTable.SetValue("Date", itemEvent.Row - 1, ConnectionHolder.GetCompanyDate("").ToString("yyyyMMdd"));
                            }
                            dynamic Time = DataTable.GetValue("Time", itemEvent.Row - 1);
                            if (string.IsNullOrEmpty(Time))
                            {
                                // Time is stored as text in HH:mm form, for example 14:05.
                                DataTable.SetValue("Time", itemEvent.Row - 1, ConnectionHolder.GetCompanyDateTime("").ToString("HH:mm"));
                            }
                            dynamic InsCode = DataTable.GetValue("InsCode", itemEvent.Row - 1);
                            if (string.IsNullOrEmpty(InsCode))
                            {
                                // An empty inspector on the row falls back to the form's InsCode
                                // user data source.
                                DataTable.SetValue("InsCode", itemEvent.Row - 1, GetUserDataSourceValue(form, "InsCode"));
                            }

                            AddNewLine(DataTable, DataMatrix, HasValue);

                            // Pushes the updated table, including any line added by AddNewLine,
                            // back into the matrix.
                            DataMatrix.LoadFromDataSourceEx(false);

                            // Rows are coloured only when an inspector code is present after the
                            // fallback above, so a reference pick with no inspector anywhere
                            // leaves colours alone.
                            if ((!string.IsNullOrWhiteSpace(DataTable.GetValue("InsCode", itemEvent.Row - 1))))
                            {
                                // One overload takes the event and the other takes the data
                                // table's row count.
                                this.ColorRow(form, DataMatrix, CommonSetting, DataTable, itemEvent);
                                ColorRow(form, DataMatrix, CommonSetting, DataTable, DataRows.Count);
                            }
                            SetStatistics(form, DataMatrix, DataTable);
                        }

                    }
                    else if (CFL_Event.ChooseFromListUID == "CFL_InspectorCode")
                    {
                        // Unlike the reference branch, an inspector pick sets no reference fields
                        // and needs no fallback, so colouring below always runs.
                        string UCode = SelectedObjects.GetValue("U_InsCode", 0).ToString();
                        if (!string.IsNullOrEmpty(UCode))
                        {
                            DataMatrix.FlushToDataSource();
                            DataTable.SetValue("InsCode", itemEvent.Row - 1, UCode);

                            dynamic DateValue = DataTable.GetValue("Date", itemEvent.Row - 1);
                            if (DateValue == null || DateValue == DateTime.MinValue || DateValue == DateTime.MaxValue || DateValue.ToString().Substring(0, 10) == "1899-12-30")
                            {
                                DataTable.SetValue("Date", itemEvent.Row - 1, ConnectionHolder.GetCompanyDate("").ToString("yyyyMMdd"));
                            }
                            // Same blank-time check as the reference branch, written with a string
                            // cast instead of dynamic.
                            if (string.IsNullOrEmpty((string)DataTable.GetValue("Time", itemEvent.Row - 1)))
                            {
                                DataTable.SetValue("Time", itemEvent.Row - 1, ConnectionHolder.GetCompanyDateTime("").ToString("HH:mm"));
                            }

                            AddNewLine(DataTable, DataMatrix, HasValue);
                            DataMatrix.LoadFromDataSourceEx(false);
                            this.ColorRow(form, DataMatrix, CommonSetting, DataTable, itemEvent);
                            ColorRow(form, DataMatrix, CommonSetting, DataTable, DataRows.Count);
                            SetStatistics(form, DataMatrix, DataTable);
                        }
                    }
                }
            }

            finally
            {
                // Unfreezing here means an exception cannot leave the form frozen.
                form.Freeze(false);
                // Objects are released from the innermost outward, ending with the form they were
                // taken from.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(SelectedObjects);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(CFL_Event);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(CommonSetting);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DataMatrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DataRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UserDataSourceRefCode);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }

        }
    }
}
