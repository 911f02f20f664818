/*
 * Drives the "DORBEFEN_EfMetReads" form, which shows the effective meter reading history for one
 * MI code. Before the MI code list opens, the list is narrowed to codes that have effective meter
 * readings. Picking a code stores it in the MiCode user data source, clears MeterType and
 * MeterUnit, reloads the history and rebuilds the meter type combo. Choosing a meter type fills in
 * its unit and reloads the history again. The link buttons open related documents and master data
 * from the history table rows. Each handler releases the COM objects it obtains in finally blocks.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReadingReports.EffectiveMeterReadingsHistory;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReadingReports.EffectiveMeterReadingsHistory
{
    /// <summary>
    /// The attribute and the comparison in HandleEvent use the same form type literal, so a rename
    /// must update both.
    /// </summary>
    [EnableEvent("DORBEFEN_EfMetReads")]
    class EffectiveMeterReadingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The class keeps no fields. Every handler reads what it needs from the form on each
        /// event.
        /// </summary>
        public EffectiveMeterReadingsEventHandler()
        {

        }

        /// <summary>
        /// Runs before the MI code list opens. It queries the MI codes that have effective meter
        /// readings and restricts the list to them through conditions on its Code field. Lists with
        /// other UIDs pass through unchanged.
        /// </summary>
        public override void OnChooseFromListBefore(String FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cflEvent = itemEvent.CFL_Event;
            var chooseFromLists = form.ChooseFromLists;
            try
            {
                // Only "CFLMICodes" is handled. For any other UID, the switch does nothing and the
                // outer finally still releases the shared objects.
                switch (cflEvent.ChooseFromListUID)
                {
                    case "CFLMICodes":
                        // This object is obtained only inside the case, so the inner finally
                        // releases it before the outer one runs.
                        var chooseFromList = chooseFromLists.Item(cflEvent.ChooseFromListUID);
                        try
                        {
                            var miCodes = PlantMaintenanceTools.GetData(MeterReadingResources.GetEffectiveMeterMiCodesWithEmReadings, true);
                            // When no code qualifies, the list would be empty.
                            // SetBubbleEvent(false) stops it from opening, and the status bar
                            // explains why.
                            if (miCodes.Count == 0)
                            {
                                SetBubbleEvent(false);
                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoMiCodesAvailable");
                                // This break leaves the switch from inside the try. The inner
                                // finally releases chooseFromList, and then the outer finally
                                // releases the remaining objects.
                                break;
                            }
                            // The conditions are built from the returned codes against the "Code"
                            // column, so the list offers only those codes.
                            chooseFromList.SetConditions(CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.PlantMaintenanceTools.GetConditions(miCodes, "Code"));
                        }
                        finally
                        {
                            Memory.ReleaseComObject(chooseFromList);
                        }
                        break;
                }
            }
            finally
            {
                // The event, the list collection and the form are released last, after anything
                // taken from them.
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(chooseFromLists);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after a choice is made in a list. It does nothing in find mode, or when the
        /// selection is null or has no rows. The form is frozen during the data source updates and
        /// reload, and the finally unfreezes it even if loading throws.
        /// </summary>
        public override void OnChooseFromListAfter(String FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cflEvent = itemEvent.CFL_Event;
            var selectedObjects = cflEvent.SelectedObjects;
            try
            {
                if (form.Mode != BoFormMode.fm_FIND_MODE && selectedObjects != null)
                {
                    var rows = selectedObjects.Rows;
                    try
                    {
                        // A selection object with zero rows means nothing was picked, so the form
                        // is left untouched.
                        if (rows.Count > 0)
                        {
                            try
                            {
                                form.Freeze(true);
                                switch (cflEvent.ChooseFromListUID)
                                {
                                    case "CFLMICodes":
                                        // Only the first selected row, index 0, is used, even when
                                        // several rows are returned.
                                        var code = selectedObjects.GetValue("Code", 0).ToString();
                                        // An empty code leaves every data source as it was, and no
                                        // reload happens.
                                        if (!string.IsNullOrEmpty(code))
                                        {
                                            var dataSources = form.DataSources;
                                            var userDataSources = dataSources.UserDataSources;
                                            var miCode = userDataSources.Item("MiCode");
                                            var meterType = userDataSources.Item("MeterType");
                                            var meterUnit = userDataSources.Item("MeterUnit");
                                            try
                                            {
                                                // MiCode must be set first, because FillEmTypeCombo
                                                // reads it back from the same user data source to
                                                // query the meter types.
                                                miCode.ValueEx = code;
                                                // Meter type and unit belong to the previously
                                                // chosen code, so they are blanked before the
                                                // history and combo are rebuilt for the new one.
                                                meterType.ValueEx = "";
                                                meterUnit.ValueEx = "";
                                                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReadingReports.EffectiveMeterReadingsHistory.EffectiveMeterReadingsForm.LoadEfectiveMeterReadingsHistory(form);
                                                FillEmTypeCombo(form);
                                            }
                                            finally
                                            {
                                                // All five wrappers are released together once the
                                                // updates and reload finish, whether or not they
                                                // succeeded.
                                                Memory.ReleaseComObject(meterUnit, meterType, miCode, userDataSources, dataSources);
                                            }
                                        }
                                        break;
                                }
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
                Memory.ReleaseComObject(selectedObjects);
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Handles the MiCodeLnk link button. It opens the main item master data form for the MI
        /// code held in the MiCode user data source. When no code is set, nothing opens, and the
        /// event keeps bubbling because SetBubbleEvent is not called here.
        /// </summary>
        public override void OnItemPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "MiCodeLnk":
                        var dataSources = form.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var miCode = userDataSources.Item("MiCode");
                        try
                        {
                            if (!string.IsNullOrEmpty(miCode.ValueEx))
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", miCode.ValueEx, ObjectTypes.otPF_FMainItem, false);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(miCode, userDataSources, dataSources);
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
        /// Handles link clicks in the "ReadHisMtx" matrix by reading a value from the same row of
        /// the "ReadHisDt" data table. ReadingDoc reads DocEntry, MoDocNum reads MoDocEntry, and
        /// PhMICode reads PhysicalMICode. Each then opens the matching form and calls
        /// SetBubbleEvent(false). A blank value breaks out early without suppressing the event.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "ReadHisMtx":
                        switch (itemEvent.ColUID)
                        {
                            case "ReadingDoc":
                                var docEntryColumn = "DocEntry";
                                // Matrix rows are counted from 1, but data table rows from 0.
                                // Clicking matrix row 3 therefore reads table row 2.
                                var docEntryRow = itemEvent.Row - 1;
                                var readingDataSources = form.DataSources;
                                var readingDataTables = readingDataSources.DataTables;
                                var readingTable = readingDataTables.Item("ReadHisDt");
                                try
                                {
                                    var docEntry = readingTable.GetValue(docEntryColumn, docEntryRow).ToString();
                                    // The break leaves the inner switch from inside the try. The
                                    // finally still releases the table wrappers, and bubbling
                                    // stays enabled.
                                    if (string.IsNullOrWhiteSpace(docEntry))
                                        break;
                                    FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", docEntry, ObjectTypes.otPFMeterReadingHeader);
                                    // Set only after the form has been opened, so the default link
                                    // behaviour is skipped only when this handler acted.
                                    SetBubbleEvent(false);
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(readingTable);
                                    Memory.ReleaseComObject(readingDataTables);
                                    Memory.ReleaseComObject(readingDataSources);
                                }
                                break;
                            case "MoDocNum":
                                var moDocEntryColumn = "MoDocEntry";
                                // The same 1-to-0 row shift as for ReadingDoc applies here.
                                var moDocEntryRow = itemEvent.Row - 1;
                                var orderDataSources = form.DataSources;
                                var orderDataTables = orderDataSources.DataTables;
                                var orderTable = orderDataTables.Item("ReadHisDt");
                                try
                                {
                                    var moDocEntry = orderTable.GetValue(moDocEntryColumn, moDocEntryRow).ToString();
                                    if (string.IsNullOrWhiteSpace(moDocEntry))
                                        break;
                                    // The order is opened through its DocEntry value from the
                                    // hidden MoDocEntry column, not through the number shown in
                                    // the MoDocNum column.
                                    FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", moDocEntry, ObjectTypes.otProductionOrder);
                                    SetBubbleEvent(false);
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(orderTable);
                                    Memory.ReleaseComObject(orderDataTables);
                                    Memory.ReleaseComObject(orderDataSources);
                                }
                                break;
                            case "PhMICode":
                                var physicalMiCodeColumn = "PhysicalMICode";
                                // The same row shift applies. The value opens the main item form
                                // for the physical MI code on that reading row.
                                var physicalMiCodeRow = itemEvent.Row - 1;
                                var itemDataSources = form.DataSources;
                                var itemDataTables = itemDataSources.DataTables;
                                var itemTable = itemDataTables.Item("ReadHisDt");
                                try
                                {
                                    var physicalMiCode = itemTable.GetValue(physicalMiCodeColumn, physicalMiCodeRow).ToString();
                                    if (string.IsNullOrWhiteSpace(physicalMiCode))
                                        break;
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", physicalMiCode, ObjectTypes.otPF_FMainItem);
                                    SetBubbleEvent(false);
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(itemTable);
                                    Memory.ReleaseComObject(itemDataTables);
                                    Memory.ReleaseComObject(itemDataSources);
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
        /// After a meter type is chosen in MetTypeCmb, the unit for that type is looked up and
        /// stored, and then the history is reloaded. The unit is written before the reload, so the
        /// reload sees the new type and unit together.
        /// </summary>
        public override void OnComboSelectAfter(String FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "MetTypeCmb":
                        var dataSources = form.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var meterType = userDataSources.Item("MeterType");
                        var meterUnit = userDataSources.Item("MeterUnit");
                        try
                        {
                            meterUnit.ValueEx = EffectiveMeterReadingsForm.GetMeterUnit(meterType.ValueEx);
                            EffectiveMeterReadingsForm.LoadEfectiveMeterReadingsHistory(form);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(meterUnit, meterType, userDataSources, dataSources);
                        }
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnClickAfter(String FormUID, ref PItemEvent itemEvent)
        {
            // This method releases the form object, like the other handlers.
            var form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "ClosBtn":
                        // The form is closed first. The finally below still releases the COM
                        // wrapper taken from the event.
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
        /// Returns true only for events from the "DORBEFEN_EfMetReads" form type. Events from any
        /// other form type are not handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var handled
                = ((itemEvent.FormTypeEx == "DORBEFEN_EfMetReads"));
            return handled;
        }

        /// <summary>
        /// Replaces every entry of the MetTypeCmb combo with the meter types found for the current
        /// MiCode value. It is called after OnChooseFromListAfter stores a new code. Each type
        /// string is used as both the value and the description.
        /// </summary>
        private void FillEmTypeCombo(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var item = items.Item("MetTypeCmb");
            var comboBox = item.Specific as SAPbouiCOM.ComboBox;
            var validValues = comboBox.ValidValues;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var miCode = userDataSources.Item("MiCode");
            // The query runs before the try, using the code that was just written to the MiCode
            // user data source.
            var emTypes = CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.PlantMaintenanceTools.GetData(MeterReadingResources.GetEffectiveMeterEmTypesForMiCode, miCode.ValueEx, true);
            try
            {
                // Entries are removed from the last index down, because removing from the front
                // would shift the later indexes. With three entries, indexes 2, 1 and 0 are
                // removed in turn.
                for (int i = validValues.Count - 1; i >= 0; i--)
                {
                    validValues.Remove(i, BoSearchKey.psk_Index);
                }

                // When the query returns no types, the combo is left empty after the removals
                // above.
                foreach (string emType in emTypes)
                {
                    validValues.Add(emType, emType);
                }
            }
            finally
            {
                // The combo chain is released from the most derived object to the least, then the
                // data source chain in the same order.
                Memory.ReleaseComObject(validValues, comboBox, item, items);
                Memory.ReleaseComObject(miCode, userDataSources, dataSources);
            }
        }
    }
}
