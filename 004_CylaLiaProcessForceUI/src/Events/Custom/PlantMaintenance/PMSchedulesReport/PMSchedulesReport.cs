/*
 * Handles item events for forms of type "DORBEFEN_PMSchedReport" in the SAP Business One UI. When
 * a choose-from-list selection finishes outside find mode, it can copy the chosen main item's code
 * and description into the MiCode and MiName user data sources, and it then reloads the report
 * through PMSchedulesReportForm.LoadPMSchedulesReport. Pressing MiCodeLnk opens the main item
 * master form for the stored code. A link in the PMSchedule column of the PMSchRpMtx matrix opens
 * that schedule's master form. Each handler releases the COM objects it obtains in finally blocks,
 * so they are freed even when a call throws.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Models.Custom.PlantMaintenance.SchedulesReport;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.PMSchedulesReport;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.UI;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.PMSchedulesReport
{
    [EnableEvent("DORBEFEN_PMSchedReport")]
    class PMSchedulesReport : ApplicationItemEvent
    {
        public PMSchedulesReport()
        {
        }

        /// <summary>
        /// Does nothing in find mode or when the selection table is null or has no rows; otherwise
        /// the form is frozen for the writes and the reload.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;

                DataTable dtVal = cflEvent.SelectedObjects;
                try
                {
                    if (form.Mode != BoFormMode.fm_FIND_MODE && dtVal != null)
                    {
                        DataRows rows = dtVal.Rows;
                        try
                        {
                            if (rows.Count > 0)
                            {
                                try
                                {
                                    // The matching Freeze(false) sits in the finally block, so the
                                    // form is unfrozen even if the reload throws.
                                    form.Freeze(true);

                                    // Only the CFL_MICodes list writes to the data sources; any
                                    // other choose-from-list on this form skips this block and
                                    // still reaches the reload below.
                                    if (cflEvent.ChooseFromListUID == "CFL_MICodes")
                                    {
                                        // Only row 0 of the selection is read, so with several
                                        // picked rows the first one wins and the rest are ignored.
                                        var miCode = dtVal.GetValue("Code", 0).ToString();
                                        if (!string.IsNullOrEmpty(miCode))
                                        {
                                            var miName = dtVal.GetValue("U_Description", 0).ToString();
                                            var dataSources = form.DataSources;
                                            var userDS = dataSources.UserDataSources;
                                            var miCodeDS = userDS.Item("MiCode");
                                            var miNameDS = userDS.Item("MiName");
                                            try
                                            {
                                                miCodeDS.ValueEx = miCode;
                                                miNameDS.ValueEx = miName;
                                            }
                                            finally
                                            {
                                                // Objects are released in the reverse order they
                                                // were obtained: the two data source items first,
                                                // then their collections.
                                                Memory.ReleaseComObject(new object[] { miNameDS, miCodeDS, userDS, dataSources });
                                            }
                                        }
                                    }

                                    // This runs for every non-empty selection, including one where
                                    // the code was empty and nothing was written.
                                    PMSchedulesReportForm.LoadPMSchedulesReport(form);

                                }
                                finally
                                {
                                    form.Freeze(false);
                                }
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(rows);
                        }
                    }
                }
                finally
                {
                    // These release calls run on every path, including find mode and a null
                    // selection table.
                    Memory.ReleaseComObject(dtVal);
                    Memory.ReleaseComObject(cflEvent);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Opens the main item form only when the MiCode data source holds a value. Bubbling is
        /// left on, so default press handling still runs afterward.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemUID == "MiCodeLnk")
                    {
                        var dataSources = form.DataSources;
                        var userDS = dataSources.UserDataSources;
                        var miCodeDS = userDS.Item("MiCode");
                        try
                        {
                            if (!string.IsNullOrEmpty(miCodeDS.ValueEx))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem",
                                                              miCodeDS.ValueEx,
                                                              ObjectTypes.PF_MainItem);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(new object[] { miCodeDS, userDS, dataSources });
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only links in the PMSchedule column of PMSchRpMtx are handled; links in other columns or
        /// matrices keep their default behaviour.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemUID == "PMSchRpMtx")
                    {
                        if (itemEvent.ColUID == "PMSchedule")
                        {
                            const string columnID = "PMSchedule";
                            // Matrix rows are 1-based and DataTable rows are 0-based, so a link on
                            // matrix row 3 reads row 2 of PMSchRepDt.
                            int rowIndex = itemEvent.Row - 1;
                            DataSource dataSource = form.DataSources;
                            var dataTables = dataSource.DataTables;
                            DataTable pmSchedulesDT = dataTables.Item("PMSchRepDt");
                            try
                            {
                                var pmSchedule = pmSchedulesDT.GetValue(columnID, rowIndex).ToString();

                                if (!string.IsNullOrEmpty(pmSchedule))
                                {
                                    FormOpener.OpenMasterDataForm("DORBEFEN_OPMS",
                                                              pmSchedule,
                                                              ObjectTypes.DORBEFEN_OPMS);
                                    // Cancelling bubbling stops the default link action, so only
                                    // the form opened above appears. With an empty value the event
                                    // bubbles normally.
                                    base.SetBubbleEvent(false);
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(pmSchedulesDT);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSource);
                            }
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Decides whether these handlers apply: true only when the form type is the same string
        /// used in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_PMSchedReport";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
