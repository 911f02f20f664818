/*
 * Handles item events for the "DORBEFEN_PMSchedReport" form; HandleEvent filters on FormTypeEx. A
 * choose-from-list selection copies the chosen code and description into the "MiCode" and "MiName"
 * user data sources, then reloads the report through PMSchedulesReportForm. The "MiCodeLnk" button
 * opens the master data form for the code held in "MiCode". A link in the "PMSchedule" column of
 * the "PMSchRpMtx" matrix reads the value from the "PMSchRepDt" data table and opens that record,
 * cancelling the default link action. Every COM object taken from the form is released in finally
 * blocks.
 */
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Tools;
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.PMSchedulesReport;
using CylaLia.Core.I18N;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.PMSchedulesReport
{
    [EnableEvent("DORBEFEN_PMSchedReport")]
    class PMSchedulesReport : ApplicationItemEvent
    {
        public PMSchedulesReport() : base()
        {
        }

        /// <summary>
        /// The handler exits early in find mode, when nothing was selected, or when the selection
        /// has zero rows. The finally blocks still run on those exits.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID,  ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cfl = itemEvent.CFL_Event;
            var CFLTable = cfl.SelectedObjects;

            try
            {
                if (form.Mode == BoFormMode.fm_FIND_MODE) return;
                if (CFLTable == null) return;
                var rows = CFLTable.Rows;
                try
                {
                    if (rows.Count == 0) return;

                    try
                    {
                        form.Freeze(true);
                        var cflName = cfl.ChooseFromListUID;
                        // Only "CFL_MICodes" updates the user data sources. Any other
                        // choose-from-list on this form that reaches this point still triggers the
                        // report reload below.
                        if (cflName == "CFL_MICodes")
                        {
                            // Only row 0 of the selection is read, so a multi-row selection uses
                            // just its first code.
                            string mICode = CFLTable.GetValue("Code", 0).ToString();
                            // An empty code returns before the reload, and the previous MiCode and
                            // MiName values stay as they were.
                            if (string.IsNullOrEmpty(mICode)) return;
                            string miName = CFLTable.GetValue("U_Description", 0).ToString();
                            DataSource dataSource = form.DataSources;
                            var userDS = dataSource.UserDataSources;
                            var miCode = userDS.Item("MiCode");
                            var miName2 = userDS.Item("MiName");
                            try
                            {
                                miCode.ValueEx = mICode;
                                miName2.ValueEx = miName;
                            }
                            finally
                            {
                                // Released in reverse order: the two user data source items, then
                                // their collection, then the form's DataSources.
                                Memory.ReleaseComObject(new object[] { miName2, miCode, userDS, dataSource });
                            }
                        }
                        // This is called after both user data source values have been written.
                        PMSchedulesReportForm.LoadPMSchedulesReport(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                finally
                {
                    rows.ReleaseComObject();
                }
            }
            finally
            {
                CFLTable.ReleaseComObject();
                cfl.ReleaseComObject();
                form.ReleaseComObject();
            }

        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {

                    // An empty MiCode returns without opening a form. SetBubbleEvent is not
                    // called, so the event keeps bubbling.
                    case "MiCodeLnk":
                        {
                            DataSource dataSource = form.DataSources;
                            var userDS = dataSource.UserDataSources;
                            var miCode = userDS.Item("MiCode");
                            try
                            {
                                if (string.IsNullOrEmpty(miCode.ValueEx))
                                    return;
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", miCode.ValueEx);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(new object[] { miCode, userDS, dataSource });
                            }
                            break;
                        }
                }
            }
            finally
            {
                form.ReleaseComObject();
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "PMSchRpMtx")
                {
                    var col = itemEvent.ColUID;
                    switch (col)
                    {
                        case "PMSchedule":
                            {
                                string cols = "PMSchedule";
                                // Matrix rows are counted from 1 and data table rows from 0. For
                                // example, a link pressed on matrix row 3 reads row 2 of
                                // "PMSchRepDt".
                                int row = itemEvent.Row - 1;
                                DataSource dataSource = form.DataSources;
                                var dataTables = dataSource.DataTables;
                                var dt = dataTables.Item("PMSchRepDt");
                                try
                                {
                                    dynamic attribute = dt.GetValue(cols, row).ToString();

                                    if (string.IsNullOrEmpty(attribute))
                                        return;
                                    FormOpener.OpenMasterDataForm("DORBEFEN_OPMS", attribute);
                                    // Bubbling is cancelled only after the form has been opened.
                                    // An empty value returns earlier, so the matrix's own link
                                    // action still runs.
                                    SetBubbleEvent(false);
                                }
                                finally
                                {
                                    dt.ReleaseComObject();
                                    dataTables.ReleaseComObject();
                                    dataSource.ReleaseComObject();
                                }

                                break;
                            }
                    }
                }
            }
            finally
            {
                form.ReleaseComObject();
            }
            
        }
        /// <summary>
        /// Returning false for other form types keeps these handlers from running on forms that are
        /// not this report.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_PMSchedReport";
            
        }
    }
}
