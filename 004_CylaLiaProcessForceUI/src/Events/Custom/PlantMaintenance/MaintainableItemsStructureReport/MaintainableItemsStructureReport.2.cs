/*
 * Handles item events on the maintainable items structure report form. A choose-from-list pick
 * writes the chosen code and description into the form's user data sources and reloads the report.
 * Presses on the header link button or on the matrix link columns open the maintainable item
 * master data form. Each handler takes COM objects from the event and releases them in finally
 * blocks, so early returns still free them.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItemsStructureReport
{
    using System;
    using API.Core;
    using API.UI;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using Forms.Custom.PlantMaintenance.MaintainableItemsStructureReport;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_MIStructReport")]
    class MaintainableItemsStructureReport : ApplicationItemEvent
    {
        /// <summary>
        /// After a choose-from-list selection, copies the first selected row into the header fields
        /// and rebuilds the report. It returns without doing anything in find mode or when nothing
        /// was selected.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var currentForm = itemEvent.CurrentForm;

            var cflEvent = itemEvent.CFL_Event;
            var dataTable = cflEvent.SelectedObjects;
            try
            {
                // In find mode the form holds search criteria, so the report is not loaded.
                if (currentForm.Mode == BoFormMode.fm_FIND_MODE || dataTable == null)
                {
                    return;
                }
                
                // A selection object can exist with zero rows, so the row count is checked
                // separately from the null check above.
                var rows = dataTable.Rows;
                try
                {
                    if (rows.Count == 0)
                    {
                        return;
                    }

                    try
                    {
                        // Freezing stops the form redrawing while fields and the report are
                        // filled. The matching finally unfreezes it even when an early return or
                        // an exception leaves the block.
                        currentForm.Freeze(true);

                        var cflId = cflEvent.ChooseFromListUID;

                        // Only this list writes into the header fields, and any other list skips
                        // straight to the reload. Only row 0 is read, so with several selected
                        // rows the rest are ignored.
                        if (cflId == "CFL_MICodes")
                        {
                            var smiCode = dataTable.GetValue("Code", 0).ToString();
                            // An empty code returns before the reload, but the unfreeze and
                            // release blocks still run.
                            if (string.IsNullOrEmpty(smiCode))
                            {
                                return;
                            }
                            var smiName = dataTable.GetValue("U_Description", 0).ToString();
                            var dataSource = currentForm.DataSources;
                            var uds = dataSource.UserDataSources;
                            var udsMiCode = uds.Item("MiCode");
                            var udsMiName = uds.Item("MiName");
                            try
                            {
                                udsMiCode.ValueEx = smiCode;
                                udsMiName.ValueEx = smiName;
                            }
                            finally
                            {
                                // The objects are released in reverse order of how they were
                                // fetched, child objects before their parents.
                                Memory.ReleaseComObject(udsMiName, udsMiCode, uds, dataSource);
                            }
                        }

                        // The reload runs after the header fields are set, so it sees the newly
                        // chosen code.
                        MaintainableItemsStructureReportForm.LoadMaintainableItemsStructureReport(currentForm);
                    }
                    finally
                    {
                        currentForm.Freeze(false);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(rows);
                }
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// Before the "MiCodeLnk" button is processed, opens the master data form for the code held
        /// in the "MiCode" user data source. Other items and an empty code return with nothing
        /// done, and the event is never cancelled here.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var currentForm = itemEvent.CurrentForm;
            try
            {
                var itemUId = itemEvent.ItemUID;

                if (itemUId != "MiCodeLnk")
                {
                    return;
                }
                
                var dataSource = currentForm.DataSources;
                var uds = dataSource.UserDataSources;
                var udsMiCode = uds.Item("MiCode");
                
                try
                {
                    if (string.IsNullOrEmpty(udsMiCode.ValueEx))
                    {
                        return;
                    }

                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", udsMiCode.ValueEx,
                        ObjectTypes.MaintainableItem, false);
                }
                finally
                {
                    Memory.ReleaseComObject(udsMiCode, uds, dataSource);
                }
            }
            finally
            {
                Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// For link presses in the "MIsRepMtx" matrix, opens the item whose code sits in the
        /// clicked column. "MICode" gives the row's own item and "ParMICode" its parent, both read
        /// from the "MIsRepDt" data table. Other columns and other items do nothing.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var currentForm = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "MIsRepMtx")
                {
                    switch (itemEvent.ColUID)
                    {
                        case "MICode":
                        {
                            var column = "MICode";
                            // Matrix rows are counted from 1 while data table rows start at 0, so
                            // a press on matrix row 3 reads data table row 2.
                            var row = itemEvent.Row - 1;
                            var dataSource = currentForm.DataSources;
                            var dataTables = dataSource.DataTables;
                            var datatable = dataTables.Item("MIsRepDt");
                            try
                            {
                                var miCode = datatable.GetValue(column, row).ToString();
                                if (string.IsNullOrWhiteSpace(miCode))
                                {
                                    return;
                                }

                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem",
                                    miCode,
                                    ObjectTypes.MaintainableItem
                                );
                                // The event's bubbling is turned off only after a form was opened.
                                // A blank cell returns earlier and leaves the event bubbling.
                                SetBubbleEvent(false);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(datatable);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSource);
                            }

                            break;
                        }
                        case "ParMICode":
                        {
                            var column = "ParMICode";
                            // Same offset as in the "MICode" case; only the column read differs.
                            var row = itemEvent.Row - 1;
                            var dataSource = currentForm.DataSources;
                            var dataTables = dataSource.DataTables;
                            var datatable = dataTables.Item("MIsRepDt");
                            try
                            {
                                var miCode = datatable.GetValue(column, row).ToString();
                                if (string.IsNullOrWhiteSpace(miCode))
                                {
                                    return;
                                }

                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem",
                                    miCode,
                                    ObjectTypes.MaintainableItem
                                );
                                SetBubbleEvent(false);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(datatable);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSource);
                            }

                            break;
                        }
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// Matches only this report's form type, so the handlers above ignore item events from
        /// every other form.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_MIStructReport";
        }
    }
}
