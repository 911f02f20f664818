/*
 * Handles item events for the physical meter readings history form, whose filters live in the user
 * data sources MiCode, PhMetCode, MeterType and MeterUnit. Before the MI code choose-from-list
 * opens, it limits the list to codes that have readings. Picking a code, or clearing the code box,
 * goes through MiCodeChanged, which rewrites all four filters and then reloads the history and
 * refills the combos. A combo selection reloads the history and refills the other two combos. Link
 * buttons and matrix links open master data or documents, and every handler releases the COM
 * objects it took from the event in finally blocks.
 */
using CylaLia.Core.UI.Events;
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReadingReports.PhysicalMeterReadingsHistory;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReadingReports.PhysicalMeterReadingsHistory
{
    /// <summary>
    /// The same form type string is compared in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_PhMetReads")]
    class PhysicalMeterReadingsEventHandler : ApplicationItemEvent
    {
        public PhysicalMeterReadingsEventHandler()
        {
        }

        [Log("extreeme")]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = itemEvent.CurrentForm;
            var chooseEvent = itemEvent.CFL_Event;
            var chooseFromLists = oForm.ChooseFromLists;
            try
            {
                // Only the MI code list is filtered; any other choose-from-list on the form opens
                // unchanged.
                if (chooseEvent.ChooseFromListUID == "CFLMICodes")
                {
                    var chooseFromList = chooseFromLists.Item(chooseEvent.ChooseFromListUID);
                    try
                    {
                        // Queries the MI codes that have physical meter readings, so the dialog
                        // can offer only codes that would produce history rows.
                        var miCodes = PlantMaintenanceTools.GetData(MeterReadingResources.GetPhysicalMeterMiCodesWithReadings, true);
                        if (miCodes.Count == 0)
                        {
                            // In a Before event, a false bubble value stops the dialog from
                            // opening, so the user sees the status message instead of an empty
                            // list.
                            SetBubbleEvent(false);
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoMiCodesAvailable");
                        }
                        else
                        {
                            // Builds conditions on the Code field from the fetched codes and
                            // replaces the list's current conditions, so each opening reflects the
                            // data as it stands then.
                            chooseFromList.SetConditions(PlantMaintenanceTools.GetConditions(miCodes, "Code"));
                        }
                    }
                    finally
                    {
                        // The list object exists only in this branch, so it is released in this
                        // inner finally, while the event, collection and form are released in the
                        // outer one.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(chooseFromList);
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(chooseEvent);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(chooseFromLists);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        [Log("extreeme")]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
            {
                var oForm = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops redraws while several controls are refilled; the matching
                    // Freeze(false) sits in the finally so an exception cannot leave the form
                    // frozen.
                    oForm.Freeze(true);
                    if (itemEvent.ItemUID == "MiCodeTbx")
                    {
                        var dataSources = oForm.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var miCodeUDS = userDataSources.Item("MiCode");
                        try
                        {
                            // Only an empty or whitespace-only value is handled here: clearing the
                            // box calls MiCodeChanged with an empty string, which resets all four
                            // filters. A typed non-empty code does nothing here; a code is applied
                            // when it is picked from the list.
                            if (string.IsNullOrWhiteSpace(miCodeUDS.ValueEx))
                            {
                                MiCodeChanged(oForm, "");
                            }
                        }
                        finally
                        {
                            // Releases the COM objects in reverse order of acquisition, inner
                            // object first.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { miCodeUDS, userDataSources, dataSources });
                        }
                    }
                }
                finally
                {
                    oForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                }
            }
        }

        [Log("extreeme")]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = itemEvent.CurrentForm;
            var chooseEvent = itemEvent.CFL_Event;
            var selectedObjects = chooseEvent.SelectedObjects;
            try
            {
                // In find mode no filtering or reload is done.
                if (oForm.Mode != BoFormMode.fm_FIND_MODE)
                {
                    // SelectedObjects is null when the user closes the list without choosing, so
                    // nothing is applied in that case.
                    if (selectedObjects != null)
                    {
                        var rows = selectedObjects.Rows;
                        try
                        {
                            if (rows.Count != 0)
                            {
                                try
                                {
                                    oForm.Freeze(true);
                                    if (chooseEvent.ChooseFromListUID == "CFLMICodes")
                                    {
                                        // Reads only the first selected row; if several rows were
                                        // selected, the rest are ignored.
                                        string value = selectedObjects.GetValue("Code", 0).ToString();
                                        // An empty code is skipped, so picking a row with no code
                                        // keeps the current filters instead of resetting them.
                                        if (!string.IsNullOrEmpty(value))
                                        {
                                            MiCodeChanged(oForm, value);
                                        }
                                    }
                                }
                                finally
                                {
                                    oForm.Freeze(false);
                                }
                            }
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                        }
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(selectedObjects);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(chooseEvent);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        [Log("extreeme")]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "MiCodeLnk":
                        {
                            var dataSources = oForm.DataSources;
                            var userDataSources = dataSources.UserDataSources;
                            var miCodeUDS = userDataSources.Item("MiCode");
                            try
                            {
                                // With no code in the data source nothing opens, so the arrow is
                                // inert until a code is set.
                                if (!string.IsNullOrEmpty(miCodeUDS.ValueEx))
                                {
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", miCodeUDS.ValueEx, ObjectTypes.Item);
                                }
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { miCodeUDS, userDataSources, dataSources });
                            }
                        }
                        break;
                    case "PhsMetLnk":
                        {
                            var dataSources = oForm.DataSources;
                            var userDataSources = dataSources.UserDataSources;
                            var physicalMeterCodeUDS = userDataSources.Item("PhMetCode");
                            try
                            {
                                // The physical meter link opens the same main item form type and
                                // object type as the MI code link, passing the physical meter
                                // code.
                                if (!string.IsNullOrEmpty(physicalMeterCodeUDS.ValueEx))
                                {
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", physicalMeterCodeUDS.ValueEx, ObjectTypes.Item);
                                }
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { physicalMeterCodeUDS, userDataSources, dataSources });
                            }
                        }
                        break;
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        [Log("extreeme")]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "ReadHisMtx")
                {
                    switch (itemEvent.ColUID)
                    {
                        case "MiCode":
                            {
                                string fieldName = "MiCode";
                                // Matrix rows are 1-based and data table rows 0-based, so clicking
                                // matrix row 3 reads data table row 2.
                                int row = itemEvent.Row - 1;
                                var dataSources = oForm.DataSources;
                                var dataTables = dataSources.DataTables;
                                var miHistoryDT = dataTables.Item("ReadHisDt");
                                try
                                {
                                    // The MiCode column reads the MiCode field of the data table;
                                    // the other cases read DocEntry and MoDocEntry for their
                                    // columns.
                                    var value = miHistoryDT.GetValue(fieldName, row).ToString();
                                    if (!string.IsNullOrWhiteSpace(value))
                                    {
                                        FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", value, ObjectTypes.Item);
                                        // After the custom form is opened, a false bubble value
                                        // suppresses the default link action so only one form
                                        // opens. With a blank value the default action goes ahead.
                                        SetBubbleEvent(false);
                                    }
                                }
                                finally
                                {
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(miHistoryDT);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                                }
                                break;
                            }
                        case "ReadingDoc":
                            {
                                string fieldName = "DocEntry";
                                int row = itemEvent.Row - 1;
                                var dataSources = oForm.DataSources;
                                var dataTables = dataSources.DataTables;
                                var miHistoryDT = dataTables.Item("ReadHisDt");
                                try
                                {
                                    var value = miHistoryDT.GetValue(fieldName, row).ToString();
                                    if (!string.IsNullOrWhiteSpace(value))
                                    {
                                        // Opens the physical meter reading document identified by
                                        // the row's DocEntry.
                                        FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", value, ObjectTypes.PhysicalMeterReading);
                                        SetBubbleEvent(false);
                                    }
                                }
                                finally
                                {
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(miHistoryDT);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                                }
                                break;
                            }
                        case "MoDocNum":
                            {
                                string fieldName = "MoDocEntry";
                                int row = itemEvent.Row - 1;
                                var dataSources = oForm.DataSources;
                                var dataTables = dataSources.DataTables;
                                var miHistoryDT = dataTables.Item("ReadHisDt");
                                try
                                {
                                    var value = miHistoryDT.GetValue(fieldName, row).ToString();
                                    if (!string.IsNullOrWhiteSpace(value))
                                    {
                                        // The MoDocNum column shows the order number, but the
                                        // order is opened by its MoDocEntry value from the same
                                        // row.
                                        FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", value, ObjectTypes.MaintOrder);
                                        SetBubbleEvent(false);
                                    }
                                }
                                finally
                                {
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(miHistoryDT);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                                }
                            }
                            break;
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        [Log("extreeme")]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "PhsMetCmb":
                        {
                            PhysicalMeterComboBoxChanged(oForm);
                        }
                        break;
                    case "MetTypeCmb":
                        {
                            EmTypeComboBoxChanged(oForm);
                        }
                        break;
                    case "MtrUntCmb":
                        {
                            MeterUnitComboBoxChanged(oForm);
                        }
                        break;
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }


        /// <summary>
        /// Each combo change reloads the history and refills only the other two combos. The combo
        /// the user just changed is left alone so the current selection is kept.
        /// </summary>
        private void MeterUnitComboBoxChanged(Form form)
        {
            // The history is loaded before the other combos are refilled.
            PhysicalMeterReadingsForm.LoadPhysicalMeterReadingsHistory(form);
            PhysicalMeterReadingsForm.FillPhysicalMeterCombo(form);
            PhysicalMeterReadingsForm.FillEMTypeCombo(form);
        }

        private void EmTypeComboBoxChanged(Form form)
        {
            PhysicalMeterReadingsForm.LoadPhysicalMeterReadingsHistory(form);
            PhysicalMeterReadingsForm.FillPhysicalMeterCombo(form);
            PhysicalMeterReadingsForm.FillMeterUnitCombo(form);
        }

        /// <summary>
        /// Same pattern as the two methods above, but static; it refills the meter unit and meter
        /// type combos after the physical meter changes.
        /// </summary>
        private static void PhysicalMeterComboBoxChanged(Form form)
        {
            PhysicalMeterReadingsForm.LoadPhysicalMeterReadingsHistory(form);
            PhysicalMeterReadingsForm.FillMeterUnitCombo(form);
            PhysicalMeterReadingsForm.FillEMTypeCombo(form);
        }

        [Log("extreeme")]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "ClosBtn":
                        {
                            oForm.Close();
                        }
                        break;
                }
            }
            finally
            {
                // The form reference is still released after Close, because the wrapper obtained
                // from the event is its own COM reference.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        [Log("extreeme")]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_PhMetReads";
        }

        /// <summary>
        /// Writes a new MI code and clears the physical meter, meter type and meter unit filters,
        /// so selections made for an earlier code do not carry over. Then it reloads the history
        /// and refills all three combos. Both the choose-from-list handler and the cleared text box
        /// use it, the latter with an empty value.
        /// </summary>
        private static void MiCodeChanged(Form form, string value)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var miCodeUDS = userDataSources.Item("MiCode");
            var phMeterCodeUDS = userDataSources.Item("PhMetCode");
            var metTypeUDS = userDataSources.Item("MeterType");
            var metUnitUDS = userDataSources.Item("MeterUnit");

            try
            {
                // The data source values are written before the reload and fill calls, which
                // receive only the form.
                miCodeUDS.ValueEx = value;
                phMeterCodeUDS.ValueEx = "";
                metTypeUDS.ValueEx = "";
                metUnitUDS.ValueEx = "";
                // With an empty value every filter is blank, so the history and combos are rebuilt
                // with no filter set.
                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReadingReports.PhysicalMeterReadingsHistory.PhysicalMeterReadingsForm.LoadPhysicalMeterReadingsHistory(form);
                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReadingReports.PhysicalMeterReadingsHistory.PhysicalMeterReadingsForm.FillPhysicalMeterCombo(form);
                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReadingReports.PhysicalMeterReadingsHistory.PhysicalMeterReadingsForm.FillEMTypeCombo(form);
                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReadingReports.PhysicalMeterReadingsHistory.PhysicalMeterReadingsForm.FillMeterUnitCombo(form);
            }
            finally
            {
                // All six COM objects are released in one call, inner data sources before their
                // collections, even if a reload or fill call throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] {
                    metUnitUDS,
                    metTypeUDS,
                    phMeterCodeUDS,
                    miCodeUDS,
                    userDataSources,
                    dataSources});
            }
        }
    }
}
