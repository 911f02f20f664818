/*
 * Handles SAP Business One UI item events for the maintainable-items structure report form, with
 * HandleEvent limiting it to that one form type. After a choose-from-list selection outside find
 * mode, it copies the chosen code and description into the form's MiCode and MiName user data
 * sources, then reloads the report while the form is frozen. Before a press on the MiCodeLnk link
 * item, or on a link in either code column of the report matrix, it opens the maintainable item
 * master data form for the code shown there. COM objects fetched from the event or form are
 * released in finally blocks, so they are freed even when a step throws.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItemsStructureReport;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItemsStructureReport
{
    using CylaLia.Core.UI.Attributes;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent(FormType)]
    internal class MaintainableItemsStructureReport : ApplicationItemEvent
    {
        /// <summary>
        /// HandleEvent compares the event's FormTypeEx against this value, and the EnableEvent
        /// attribute receives it too, so both uses read this single constant.
        /// </summary>
        private const string FormType = "DORBEFEN_MIStructReport";

        /// <summary>
        /// Runs after the user confirms a choose-from-list on this form and refreshes the report
        /// from the chosen value.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            SAPbouiCOM.DataTable selectedObjects = cflEvent.SelectedObjects;

            try
            {
                // In find mode, or when there is no selection, nothing is written and nothing is
                // reloaded; only the cleanup in the outer finally runs.
                if (form.Mode != BoFormMode.fm_FIND_MODE && selectedObjects != null)
                {
                    SAPbouiCOM.DataRows rows = selectedObjects.Rows;
                    try
                    {
                        // An empty selection also skips the reload.
                        if (rows.Count != 0)
                        {
                            try
                            {
                                // Freezing stops redraw while the data sources change and the
                                // report reloads; the inner finally unfreezes the form even if
                                // loading throws.
                                form.Freeze(true);

                                // Only this list writes the header fields. A non-empty selection
                                // from any other list skips them but still reaches the reload
                                // below, which then uses whatever values the form already holds.
                                if (cflEvent.ChooseFromListUID == "CFL_MICodes")
                                {
                                    // Only the first selected row, index 0, is read, so any
                                    // further rows in a multi-selection are ignored.
                                    string value = selectedObjects.GetValue("Code", 0).ToString();

                                    // An empty code leaves MiCode and MiName unchanged, but the
                                    // report is still reloaded.
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        string miName = selectedObjects.GetValue("U_Description", 0).ToString();
                                        DataSource dataSources = form.DataSources;
                                        UserDataSources userDataSources = dataSources.UserDataSources;
                                        UserDataSource miCode = userDataSources.Item("MiCode");
                                        UserDataSource miNameDs = userDataSources.Item("MiName");
                                        try
                                        {
                                            miCode.ValueEx = value;
                                            miNameDs.ValueEx = miName;
                                        }
                                        finally
                                        {
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[]
                                                { miNameDs, miCode, userDataSources, dataSources });
                                        }
                                    }
                                }

                                // Called for every non-empty selection outside find mode, so the
                                // report always matches the current form state after a pick.
                                MaintainableItemsStructureReportForm.LoadMaintainableItemsStructureReport(form);
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                    }
                }
            }
            finally
            {
                // The event-level objects are released last, after the rows and data sources taken
                // from them.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(selectedObjects);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cflEvent);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Before a press on MiCodeLnk, opens the maintainable item master data form for the code
        /// held in MiCode. The bubble flag is not changed, so normal processing of the press
        /// continues.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "MiCodeLnk")
                {
                    DataSource dataSources = form.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    UserDataSource userDataSource = userDataSources.Item("MiCode");
                    try
                    {
                        // A blank MiCode, for example before anything has been chosen, opens
                        // nothing.
                        if (!string.IsNullOrEmpty(userDataSource.ValueEx))
                        {
                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", userDataSource.ValueEx,
                                API.Core.ObjectTypes.otMaintanceItem, false);
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[]
                            { userDataSource, userDataSources, dataSources });
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Before a link arrow in the report matrix MIsRepMtx is pressed, opens the master data
        /// form for the code in that row, taken from the MICode or ParMICode column of the MIsRepDt
        /// data table.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "MIsRepMtx")
                {
                    switch (itemEvent.ColUID)
                    {
                        case "MICode":
                            {
                                string dataSourceUID = "MICode";
                                // Matrix rows count from 1 while DataTable rows count from 0, so
                                // matrix row 3 reads DataTable row 2.
                                int row = itemEvent.Row - 1;

                                DataSource dataSources = form.DataSources;
                                DataTables dataTables = dataSources.DataTables;
                                SAPbouiCOM.DataTable dataTable = dataTables.Item("MIsRepDt");

                                try
                                {
                                    var miCode = dataTable.GetValue(dataSourceUID, row).ToString();
                                    if (!string.IsNullOrWhiteSpace(miCode))
                                    {
                                        API.UI.FormOpener.OpenMasterDataForm(
                                            "DORBEFEN_MainItem",
                                            miCode,
                                            API.Core.ObjectTypes.otMaintanceItem
                                        );
                                        // Default link handling is cancelled only after a form was
                                        // opened here; for a blank cell the event goes on
                                        // unchanged.
                                        SetBubbleEvent(false);
                                    }
                                }
                                finally
                                {
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[]
                                        { dataTable, dataTables, dataSources });
                                }

                                break;
                            }

                        // Same steps as the MICode case, but reads the ParMICode column of the
                        // same row.
                        case "ParMICode":
                            {
                                string dataSourceUID = "ParMICode";
                                int row = itemEvent.Row - 1;

                                DataSource dataSources = form.DataSources;
                                DataTables dataTables = dataSources.DataTables;
                                SAPbouiCOM.DataTable dataTable = dataTables.Item("MIsRepDt");

                                try
                                {
                                    var miCode = dataTable.GetValue(dataSourceUID, row).ToString();
                                    if (!string.IsNullOrWhiteSpace(miCode))
                                    {
                                        API.UI.FormOpener.OpenMasterDataForm(
                                            "DORBEFEN_MainItem",
                                            miCode,
                                            API.Core.ObjectTypes.otMaintanceItem
                                        );
                                        SetBubbleEvent(false);
                                    }
                                }
                                finally
                                {
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[]
                                        { dataTable, dataTables, dataSources });
                                }

                                break;
                            }
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The event framework uses this filter to route events from other form types elsewhere.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == FormType;
        }

        public MaintainableItemsStructureReport()
        {
        }
    }
}
