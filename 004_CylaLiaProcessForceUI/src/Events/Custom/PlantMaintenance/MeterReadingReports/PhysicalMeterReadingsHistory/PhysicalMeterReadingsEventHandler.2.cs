/*
 * Handles item events for the form of type "DORBEFEN_PhMetReads", which shows a history of
 * physical meter readings filtered by a MiCode, a physical meter, a meter type and a meter unit.
 * Before the MiCode choose-from-list opens, the handler limits its choices to the codes a query
 * returns. Picking a code, or clearing the MiCode box, goes through MiCodeChanged. That method
 * writes the code, blanks the other three filters, then reloads the history grid and every combo
 * through PhysicalMeterReadingsForm. Link buttons and matrix link columns open master data or
 * document forms for the value behind them. Each handler releases the COM objects it takes in
 * finally blocks.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReadingReports.PhysicalMeterReadingsHistory;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReadingReports.PhysicalMeterReadingsHistory
{
    /// <summary>
    /// The same form type string is checked in HandleEvent, so these overrides act only on this
    /// form.
    /// </summary>
    [EnableEvent("DORBEFEN_PhMetReads")]
    internal class PhysicalMeterReadingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Before the MiCode list opens, restricts it to the codes returned by
        /// GetPhysicalMeterMiCodesWithReadings. If there are none, the list is cancelled and a
        /// status message is shown instead. Other list UIDs pass through unchanged.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            ChooseFromListCollection choolseFromLists = form.ChooseFromLists;

            try
            {
                switch (cflEvent.ChooseFromListUID)
                {
                    case "CFLMICodes":
                        ChooseFromList mICodesCFL = choolseFromLists.Item(cflEvent.ChooseFromListUID);

                        try
                        {
                            // The query runs each time the list opens, so the allowed codes follow
                            // the current data rather than a cached set.
                            var mICodes = PlantMaintenanceTools.GetData(MeterReadingResources.GetPhysicalMeterMiCodesWithReadings, true);

                            if (mICodes.Count == 0)
                            {
                                // Cancelling the event keeps the list from opening with no usable
                                // conditions; the break below still runs the finally, so the list
                                // object is released.
                                SetBubbleEvent(false);
                                StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoMiCodesAvailable");
                                break;
                            }

                            // One condition is built per returned row on the Code field, so the
                            // list shows only those codes.
                            mICodesCFL.SetConditions(PlantMaintenanceTools.GetConditions(mICodes, "Code"));
                        }
                        finally
                        {
                            Memory.ReleaseComObject(mICodesCFL);
                        }

                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(choolseFromLists);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only a real change is handled. A non-empty typed value is left alone, and only an
        /// emptied box resets the filters through MiCodeChanged with an empty string.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
            {
                Form form = itemEvent.CurrentForm;

                try
                {
                    // Freeze is paired with the unfreeze in finally, so the form redraws even if
                    // reloading throws.
                    form.Freeze(true);

                    switch (itemEvent.ItemUID)
                    {
                        case "MiCodeTbx":
                            DataSource dataSources = form.DataSources;
                            UserDataSources userDataSources = dataSources.UserDataSources;
                            UserDataSource miCodeTbxUserDS = userDataSources.Item("MiCode");

                            try
                            {
                                // A whitespace-only value counts as empty. For example, "  "
                                // clears the code and the dependent filters.
                                if (!string.IsNullOrWhiteSpace(miCodeTbxUserDS.ValueEx)) break;

                                MiCodeChanged(form, "");
                            }
                            finally
                            {
                                Memory.ReleaseComObject(miCodeTbxUserDS, userDataSources, dataSources);
                            }

                            break;
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// After a MiCode is picked, applies it through MiCodeChanged. Nothing happens in find
        /// mode, when there are no selected objects, or when the selection has no rows.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            DataTable selectedObjects = cflEvent.SelectedObjects;

            try
            {
                // This returns before Freeze is called, so only the outer finally runs and the
                // form is never left frozen.
                if (form.Mode == BoFormMode.fm_FIND_MODE || selectedObjects == null) return;

                DataRows selectedRows = selectedObjects.Rows;

                try
                {
                    if (selectedRows.Count == 0) return;

                    try
                    {
                        form.Freeze(true);

                        switch (cflEvent.ChooseFromListUID)
                        {
                            case "CFLMICodes":
                                // Only row 0 is read, so with several selected rows the first one
                                // wins.
                                string newMiCodeValue = selectedObjects.GetValue("Code", 0).ToString();
                                // An empty code leaves the current filters and grid as they are.
                                if (string.IsNullOrEmpty(newMiCodeValue)) break;

                                MiCodeChanged(form, newMiCodeValue);
                                break;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(selectedRows);
                }
            }
            finally
            {
                Memory.ReleaseComObject(selectedObjects);
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The MiCode and physical meter link buttons each open the Main Item master data form for
        /// the code in their user data source. An empty code does nothing. Unlike the matrix links,
        /// the event is not cancelled here.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "MiCodeLnk":
                        DataSource dataSources = form.DataSources;
                        UserDataSources userDataSources = dataSources.UserDataSources;
                        UserDataSource userDataSource = userDataSources.Item("MiCode");

                        try
                        {
                            if (string.IsNullOrEmpty(userDataSource.ValueEx)) break;

                            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", userDataSource.ValueEx, ObjectTypes.MainItem, false);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource, userDataSources, dataSources);
                        }

                        break;

                    case "PhsMetLnk":
                        DataSource dataSources1 = form.DataSources;
                        UserDataSources userDataSources1 = dataSources1.UserDataSources;
                        // Although this is the physical meter code, it is opened with the same
                        // form type and MainItem object type as the MiCode link.
                        UserDataSource userDataSource1 = userDataSources1.Item("PhMetCode");

                        try
                        {
                            if (string.IsNullOrEmpty(userDataSource1.ValueEx)) break;

                            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", userDataSource1.ValueEx, ObjectTypes.MainItem, false);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource1, userDataSources1, dataSources1);
                        }

                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Opens the record behind a clicked link cell in the ReadHisMtx matrix, reading the key
        /// from data table ReadHisDt. The event is cancelled only when a key was found and a form
        /// was opened; otherwise default link handling continues.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "ReadHisMtx")
                {
                    switch (itemEvent.ColUID)
                    {
                        case "MiCode":
                            const string colUid1 = "MiCode";
                            // The matrix row is 1-based and the data table row is 0-based. For
                            // example, a click on matrix row 3 reads table row 2.
                            int row1 = itemEvent.Row - 1;
                            DataSource dataSources = form.DataSources;
                            DataTables dataTables = dataSources.DataTables;
                            DataTable dataTable = dataTables.Item("ReadHisDt");

                            try
                            {
                                string miCodeValue = dataTable.GetValue(colUid1, row1).ToString();

                                if (!string.IsNullOrWhiteSpace(miCodeValue))
                                {
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", miCodeValue, ObjectTypes.MainItem);
                                    SetBubbleEvent(false);
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dataTable, dataTables, dataSources);
                            }

                            break;

                        case "ReadingDoc":
                            // The ReadingDoc column opens the meter reading by its DocEntry, not
                            // by the text shown in the cell.
                            const string colUid2 = "DocEntry";
                            int row2 = itemEvent.Row - 1;
                            DataSource dataSources2 = form.DataSources;
                            DataTables dataTables2 = dataSources2.DataTables;
                            DataTable dataTable2 = dataTables2.Item("ReadHisDt");

                            try
                            {
                                string readingDocValue = dataTable2.GetValue(colUid2, row2).ToString();

                                if (!string.IsNullOrWhiteSpace(readingDocValue))
                                {
                                    FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", readingDocValue, ObjectTypes.MeterReading);
                                    SetBubbleEvent(false);
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dataTable2, dataTables2, dataSources2);
                            }

                            break;

                        case "MoDocNum":
                            // The MoDocNum column shows an order number, but the order is opened
                            // by MoDocEntry from the same data table row.
                            const string colUid = "MoDocEntry";
                            int row = itemEvent.Row - 1;
                            DataSource dataSources3 = form.DataSources;
                            DataTables dataTables3 = dataSources3.DataTables;
                            DataTable dataTable3 = dataTables3.Item("ReadHisDt");

                            try
                            {
                                string moEntryValue = dataTable3.GetValue(colUid, row).ToString();

                                if (!string.IsNullOrWhiteSpace(moEntryValue))
                                {
                                    FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", moEntryValue, ObjectTypes.ManufacturingOrder);
                                    SetBubbleEvent(false);
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dataTable3, dataTables3, dataSources3);
                            }

                            break;
                    }
                }

            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Each combo reloads the history and refills only the other two combos. This leaves the
        /// one just chosen untouched, so its selection is not wiped by its own refill.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "PhsMetCmb":
                        PhysicalMeterComboBoxChanged(form);
                        break;

                    case "MetTypeCmb":
                        EmTypeComboBoxChanged(form);
                        break;

                    case "MtrUntCmb":
                        MeterUnitComboBoxChanged(form);
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The history is reloaded first, then the physical meter and meter type combos are
        /// refilled to match the new unit.
        /// </summary>
        private void MeterUnitComboBoxChanged(Form form)
        {
            PhysicalMeterReadingsForm.LoadPhysicalMeterReadingsHistory(form);
            PhysicalMeterReadingsForm.FillPhysicalMeterCombo(form);
            PhysicalMeterReadingsForm.FillEMTypeCombo(form);
        }

        /// <summary>
        /// Reloads the history, then refills the physical meter and meter unit combos for the
        /// chosen meter type.
        /// </summary>
        private void EmTypeComboBoxChanged(Form form)
        {
            PhysicalMeterReadingsForm.LoadPhysicalMeterReadingsHistory(form);
            PhysicalMeterReadingsForm.FillPhysicalMeterCombo(form);
            PhysicalMeterReadingsForm.FillMeterUnitCombo(form);
        }

        /// <summary>
        /// Reloads the history, then refills the meter unit and meter type combos for the chosen
        /// physical meter.
        /// </summary>
        private static void PhysicalMeterComboBoxChanged(Form form)
        {
            PhysicalMeterReadingsForm.LoadPhysicalMeterReadingsHistory(form);
            PhysicalMeterReadingsForm.FillMeterUnitCombo(form);
            PhysicalMeterReadingsForm.FillEMTypeCombo(form);
        }

        /// <summary>
        /// The Close button closes the form; the form reference is released afterwards in finally.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "ClosBtn":
                        form.Close();
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Limits all the handlers above to forms whose FormTypeEx is "DORBEFEN_PhMetReads".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // custom form handling
            return itemEvent.FormTypeEx == "DORBEFEN_PhMetReads";
        }

        /// <summary>
        /// Writes the new MiCode and clears the physical meter, meter type and meter unit filters,
        /// which may not fit the new code. It then rebuilds the grid and all three combos. Passing
        /// an empty string resets everything to no MiCode.
        /// </summary>
        private static void MiCodeChanged(Form form, string value)
        {
            DataSource dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource miCodeTbxUserDS = userDataSources.Item("MiCode");
            UserDataSource phMetCodeTbxUserDS = userDataSources.Item("PhMetCode");
            UserDataSource meterTypeCmbUserDS = userDataSources.Item("MeterType");
            UserDataSource meterUnitCmbUserDS = userDataSources.Item("MeterUnit");

            try
            {
                // All four values are set before the reload calls. Those calls receive only the
                // form, so they run against the new code with the other filters blank.
                miCodeTbxUserDS.ValueEx = value;
                phMetCodeTbxUserDS.ValueEx = "";
                meterTypeCmbUserDS.ValueEx = "";
                meterUnitCmbUserDS.ValueEx = "";
                PhysicalMeterReadingsForm.LoadPhysicalMeterReadingsHistory(form);
                PhysicalMeterReadingsForm.FillPhysicalMeterCombo(form);
                PhysicalMeterReadingsForm.FillEMTypeCombo(form);
                PhysicalMeterReadingsForm.FillMeterUnitCombo(form);
            }
            finally
            {
                // These are released in the reverse order they were taken, with the items first
                // and their parent collections last.
                Memory.ReleaseComObject(meterUnitCmbUserDS, meterTypeCmbUserDS,
                    phMetCodeTbxUserDS, miCodeTbxUserDS, userDataSources, dataSources);
            }
        }
    }
}
