/*
 * Handles item events for forms of type "DORBEFEN_PMSchedReport". HandleEvent limits the handlers
 * to that form type, and the overrides react to choose-from-list selections and link presses. When
 * a choose-from-list pick is made outside find mode, the chosen maintenance item code and
 * description are written into the "MiCode" and "MiName" user data sources, and the report is
 * reloaded through PMSchedulesReportForm.LoadPMSchedulesReport. The same "MiCode" data source
 * drives the link button, and the "PMSchRepDt" data table drives the matrix link that opens a
 * schedule.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.PMSchedulesReport;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.PMSchedulesReport

{
    [EnableEvent("DORBEFEN_PMSchedReport")]
    class PMSchedulesReport : ApplicationItemEvent
    {
        public PMSchedulesReport() : base()
        {
        }


        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var chooseFromListEvent = itemEvent.CFL_Event;
            var chooseFromListEventSelectedObjects = chooseFromListEvent.SelectedObjects;
            // Skipped in find mode and when no rows were selected, so a cancelled choose-from-list
            // leaves the fields and the report unchanged.
            if (form.Mode != BoFormMode.fm_FIND_MODE && chooseFromListEventSelectedObjects != null && chooseFromListEventSelectedObjects?.Rows.Count != 0)
            {
                try
                {
                    // Freezing suspends redraw while the data sources change and the report
                    // reloads; the finally block unfreezes the form even after the early return or
                    // an exception.
                    form.Freeze(true);
                    var chooseFromListId = chooseFromListEvent.ChooseFromListUID;
                    if (chooseFromListId == "CFL_MICodes")
                    {
                        var miCode = chooseFromListEventSelectedObjects.GetValue("Code", 0).ToString();
                        if (string.IsNullOrEmpty(miCode))
                        {
                            // An empty code leaves before the report reload, but the finally block
                            // still unfreezes the form.
                            return;
                        }
                        var miName = chooseFromListEventSelectedObjects.GetValue("U_Description", 0).ToString();
                        var miCodeDatasource = form.DataSources.UserDataSources.Item("MiCode");
                        var miNameDatasource = form.DataSources.UserDataSources.Item("MiName");
                        miCodeDatasource.ValueEx = miCode;
                        miNameDatasource.ValueEx = miName;
                    }
                    // Runs for every choose-from-list on this form, not only CFL_MICodes, so any
                    // other list pick also refreshes the report.
                    PMSchedulesReportForm.LoadPMSchedulesReport(form);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var itemId = itemEvent.ItemUID;
            if (itemId == "MiCodeLnk")
            {
                var dataSource = form.DataSources;
                var userDataSources = dataSource.UserDataSources;
                var miCodeDataSource = userDataSources.Item("MiCode");
                // The master form opens only when a code has been chosen; with an empty code the
                // press does nothing here.
                if (!string.IsNullOrEmpty(miCodeDataSource.ValueEx))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", miCodeDataSource.ValueEx, ObjectTypes.Custom_MaintenanceItems, false);
                }
            }
        }

        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "PMSchRpMtx")
            {
                var columnId = itemEvent.ColUID;
                if (columnId == "PMSchedule")
                {
                    var colName = "PMSchedule";
                    // Matrix rows are 1-based and data table rows are 0-based, so matrix row 3
                    // reads table row 2.
                    var row = itemEvent.Row - 1;
                    var dataSource = form.DataSources;
                    var dataTables = dataSource.DataTables;
                    var theDataTable = dataTables.Item("PMSchRepDt");
                    var pmsId = theDataTable.GetValue(colName, row).ToString();
                    if (!string.IsNullOrEmpty(pmsId))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_OPMS", pmsId, ObjectTypes.Custom_PrevMaintSchedule);
                        // The default link handling is cancelled only when a schedule form was
                        // opened; an empty id lets the event continue.
                        base.SetBubbleEvent(false);
                    }
                }
            }
        }
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Any other form type returns false, so these handlers ignore it.
            return itemEvent.FormTypeEx == "DORBEFEN_PMSchedReport";
        }
    }
}
