/*
 * Handles item events for the physical meter readings history form, keeping the MI code text box,
 * three filter combos (physical meter, meter type, meter unit) and the reading history matrix in
 * step. Picking an MI code from the choose-from-list, or clearing the MI code text box, goes
 * through MiCodeChanged. MiCodeChanged writes the code to the MiCode user data source, blanks the
 * other three filter sources, then reloads the history and all three combos. Selecting from a
 * combo reloads the history and refills the other two combos. Link buttons and matrix link columns
 * open the related master data or document forms. COM objects taken from the form or event are
 * released in finally blocks.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.QueryResultExtractor;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReadingReports.PhysicalMeterReadingsHistory;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReadingReports.PhysicalMeterReadingsHistory
{
    /// <summary>
    /// HandleEvent checks the same form type, and every override acts only on the item or list UIDs
    /// named in its switch.
    /// </summary>
    [EnableEvent("DORBEFEN_PhMetReads")]
    internal class PhysicalMeterReadingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the MI code list opens and narrows its rows to the codes returned by the
        /// readings query, matched on the Code field.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            var cFlEvt = itemEvent.CFL_Event;

            var cFLs = form.ChooseFromLists;
            try
            {
                switch (cFlEvt.ChooseFromListUID)
                {
                    case "CFLMICodes":
                        ChooseFromList ccFl = cFLs.Item(cFlEvt.ChooseFromListUID);
                        try
                        {
                            // The list comes back as plain strings; an empty list is handled just
                            // below.
                            List<string> miCodes = PlantMaintenanceTools.GetData(MeterReadingResources.GetPhysicalMeterMiCodesWithReadings, true);

                            // With no codes there is nothing to filter on, so the bubble flag is
                            // cleared and a status message is shown instead of opening the list.
                            if (miCodes.Count == 0)
                            {
                                SetBubbleEvent(false);
                                StatusBarTools.DisplayMessage(
                                    "DORBEFEN_MeterReading_ThereAreNoMiCodesAvailable");
                                return;
                            }
                            Conditions conditions = PlantMaintenanceTools.GetConditions(miCodes, "Code");

                            ccFl.SetConditions(conditions);
                        }
                        finally
                        {
                            // This inner finally also runs on the early return above, so the list
                            // object is released before the outer finally releases the event, the
                            // collection and the form.
                            Memory.ReleaseComObject(ccFl);
                        }
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(cFlEvt);
                Memory.ReleaseComObject(cFLs);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only a changed value is handled. A non-blank value typed into the box is left as it is;
        /// only a box cleared to blank or whitespace triggers MiCodeChanged with an empty string,
        /// which also blanks the three filters.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.ItemChanged) return;

            Form form = itemEvent.CurrentForm;
            try
            {
                // Freezing keeps the form from redrawing while the history and combos are rebuilt.
                // The finally unfreezes it, even on the return below.
                form.Freeze(true);
                switch (itemEvent.ItemUID)
                {
                    case "MiCodeTbx":
                        var dataSources = form.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var miCodeDs = userDataSources.Item("MiCode");
                        try
                        {
                            // IsNullOrWhiteSpace treats "   " as blank, so a box holding only
                            // spaces resets the form the same way as an empty one.
                            if (!String.IsNullOrWhiteSpace(miCodeDs.ValueEx)) return;
                            MiCodeChanged(form, "");
                        }
                        finally
                        {
                            Memory.ReleaseComObject(new object[] { miCodeDs, userDataSources, dataSources });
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

        /// <summary>
        /// Runs after the user picks from the list. Nothing happens in find mode, when no selection
        /// table is returned, or when it has no rows.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cFlEvt = itemEvent.CFL_Event;
            var dataTable = cFlEvt.SelectedObjects;
            try
            {
                // These returns come before rows is read, yet the finally below still runs and
                // releases the table, the event and the form.
                if (form.Mode == BoFormMode.fm_FIND_MODE) return;
                if (dataTable == null) return;

                var rows = dataTable.Rows;
                try
                {
                    if (rows.Count == 0) return;

                    try
                    {
                        form.Freeze(true);
                        switch (cFlEvt.ChooseFromListUID)
                        {
                            case "CFLMICodes":
                                // Only the Code column of row 0 is used, so if several rows are
                                // selected, the rest are ignored.
                                string micode = dataTable.GetValue("Code", 0).ToString();
                                if (string.IsNullOrEmpty(micode)) return;
                                MiCodeChanged(form, micode);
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
                    Memory.ReleaseComObject(rows);
                }
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(cFlEvt);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Each link button opens the main item master data form for the value held in its user
        /// data source. The two cases differ only in the source read, MiCode or PhMetCode. An empty
        /// value opens nothing.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "MiCodeLnk":
                        var dataSources = form.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var miCodeDs = userDataSources.Item("MiCode");
                        try
                        {
                            if (String.IsNullOrEmpty(miCodeDs.ValueEx)) return;
                            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", miCodeDs.ValueEx, API.Core.ObjectTypes.oItem, false);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(new object[] { miCodeDs, userDataSources, dataSources });
                        }
                        break;
                    case "PhsMetLnk":
                        var dataSources2 = form.DataSources;
                        var userDataSources2 = dataSources2.UserDataSources;
                        var phMetDs = userDataSources2.Item("PhMetCode");
                        try
                        {
                            // The bubble flag is not cleared here, unlike the matrix links below.
                            if (String.IsNullOrEmpty(phMetDs.ValueEx)) return;
                            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", phMetDs.ValueEx, API.Core.ObjectTypes.oItem, false);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(new object[] { phMetDs, userDataSources2, dataSources2 });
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
        /// Handles link clicks in the reading history matrix by reading a key from the ReadHisDt
        /// data table and opening the matching form.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "ReadHisMtx":
                        switch (itemEvent.ColUID)
                        {
                            case "MiCode":
                                string col = "MiCode";
                                // The event row is one higher than the data table index: clicking
                                // row 1 reads table row 0.
                                int row = itemEvent.Row - 1;

                                var dataSources = form.DataSources;
                                var dataTables = dataSources.DataTables;
                                var readingHistoryDataTable = dataTables.Item("ReadHisDt");
                                try
                                {
                                    var code = readingHistoryDataTable.GetValue(col, row).ToString();

                                    // A blank value returns without clearing the bubble flag, so
                                    // the event is not cancelled.
                                    if (String.IsNullOrWhiteSpace(code)) return;

                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", code, API.Core.ObjectTypes.oItem);
                                    // The bubble flag is cleared only after the form has been
                                    // opened.
                                    SetBubbleEvent(false);
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(readingHistoryDataTable);
                                    Memory.ReleaseComObject(dataTables);
                                    Memory.ReleaseComObject(dataSources);
                                }
                                break;
                            // The ReadingDoc column opens the reading document by the DocEntry
                            // column of the table, not by the value shown in the cell.
                            case "ReadingDoc":
                                string col2 = "DocEntry";
                                int row2 = itemEvent.Row - 1;

                                var dataSources2 = form.DataSources;
                                var dataTables2 = dataSources2.DataTables;
                                var readingHistoryDataTable2 = dataTables2.Item("ReadHisDt");
                                try
                                {
                                    var refNumber = readingHistoryDataTable2.GetValue(col2, row2).ToString();

                                    if (String.IsNullOrWhiteSpace(refNumber)) return;

                                    FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", refNumber, API.Core.ObjectTypes.oMeterReading);
                                    SetBubbleEvent(false);
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(readingHistoryDataTable2);
                                    Memory.ReleaseComObject(dataTables2);
                                    Memory.ReleaseComObject(dataSources2);
                                }
                                break;
                            // Likewise, MoDocNum opens the maintenance order by the MoDocEntry
                            // column rather than the displayed number.
                            case "MoDocNum":
                                string col22 = "MoDocEntry";
                                int row22 = itemEvent.Row - 1;

                                var dataSources22 = form.DataSources;
                                var dataTables22 = dataSources22.DataTables;
                                var readingHistoryDataTable22 = dataTables22.Item("ReadHisDt");
                                try
                                {
                                    var refNumber2 = readingHistoryDataTable22.GetValue(col22, row22).ToString();

                                    if (String.IsNullOrWhiteSpace(refNumber2)) return;

                                    FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", refNumber2, API.Core.ObjectTypes.oMaintenanceOrder);
                                    SetBubbleEvent(false);
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(readingHistoryDataTable22);
                                    Memory.ReleaseComObject(dataTables22);
                                    Memory.ReleaseComObject(dataSources22);
                                }
                                break;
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
        /// Sends each filter combo selection to its handler. Each handler reloads the history and
        /// then refills only the two combos that were not used.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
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
        /// The meter unit combo was just used, so it is not refilled; the physical meter and type
        /// combos are.
        /// </summary>
        private void MeterUnitComboBoxChanged(Form form)
        {
            PhysicalMeterReadingsForm.LoadPhysicalMeterReadingsHistory(form);
            PhysicalMeterReadingsForm.FillPhysicalMeterCombo(form);
            PhysicalMeterReadingsForm.FillEMTypeCombo(form);
        }

        /// <summary>
        /// The type combo was just used, so the physical meter and meter unit combos are refilled.
        /// </summary>
        private void EmTypeComboBoxChanged(Form form)
        {
            PhysicalMeterReadingsForm.LoadPhysicalMeterReadingsHistory(form);
            PhysicalMeterReadingsForm.FillPhysicalMeterCombo(form);
            PhysicalMeterReadingsForm.FillMeterUnitCombo(form);
        }

        /// <summary>
        /// The physical meter combo was just used, so the meter unit and type combos are refilled.
        /// </summary>
        private static void PhysicalMeterComboBoxChanged(Form form)
        {
            PhysicalMeterReadingsForm.LoadPhysicalMeterReadingsHistory(form);
            PhysicalMeterReadingsForm.FillMeterUnitCombo(form);
            PhysicalMeterReadingsForm.FillEMTypeCombo(form);
        }

        /// <summary>
        /// The close button closes the form. The local form reference is still released afterwards
        /// in the finally.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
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
        /// Events from any other form type return false here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_PhMetReads";
        }

        /// <summary>
        /// Shared by the choose-from-list and validate handlers. An empty value clears the MI code
        /// as well.
        /// </summary>
        private static void MiCodeChanged(Form form, string value)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var miCodeDs = userDataSources.Item("MiCode");
            var meterCodeDs = userDataSources.Item("PhMetCode");
            var meterTypeDs = userDataSources.Item("MeterType");
            var meterUnitDs = userDataSources.Item("MeterUnit");

            try
            {
                // The three filter sources are blanked before anything is reloaded, so the history
                // and the three combos are rebuilt with no filter values carried over from the
                // previous MI code.
                miCodeDs.ValueEx = value;
                meterCodeDs.ValueEx = "";
                meterTypeDs.ValueEx = "";
                meterUnitDs.ValueEx = "";
                PhysicalMeterReadingsForm.LoadPhysicalMeterReadingsHistory(form);
                PhysicalMeterReadingsForm.FillPhysicalMeterCombo(form);
                PhysicalMeterReadingsForm.FillEMTypeCombo(form);
                PhysicalMeterReadingsForm.FillMeterUnitCombo(form);
            }
            finally
            {
                // The objects are released in reverse order: the four data sources first, then the
                // collections they came from.
                Memory.ReleaseComObject(new object[] { meterUnitDs, meterTypeDs, meterCodeDs, miCodeDs, userDataSources, dataSources });
            }
        }
    }
}
