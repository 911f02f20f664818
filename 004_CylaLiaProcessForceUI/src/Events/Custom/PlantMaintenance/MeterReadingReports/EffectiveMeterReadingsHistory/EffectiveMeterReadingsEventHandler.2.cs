/*
 * Handles UI events for the effective meter readings history form. It restricts the MI code
 * choose-from-list to codes that have effective meter readings and handles a selection from it. It
 * also reloads the history when a meter type is picked, and opens linked master data or documents
 * from the MI code link and the history matrix. A chosen code is written into the form's MiCode
 * user data source, and the history loader and meter type combo read it back from there, so that
 * source must be set before either runs. HandleEvent limits processing to forms whose type equals
 * the effective meter readings prefix.
 */
using CylaLia.Core.DI.Forms;

using PostSharp.Patterns.Diagnostics;

using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReadingReports.EffectiveMeterReadingsHistory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReadingReports.EffectiveMeterReadingsHistory
{
    /// <summary>
    /// Enabled for the effective meter readings form prefix; HandleEvent applies the same form type
    /// check again for each event.
    /// </summary>
    [Log, EnableEvent(MP_FormUID_Prefix.EffectiveMetersReadings)]
    class EffectiveMeterReadingsEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form FormReference = itemEvent.CurrentForm;
            ChooseFromListEvent ev = itemEvent.CFL_Event;
            ChooseFromListCollection cFLs = FormReference.ChooseFromLists;
            // Only the MI code list is restricted; any other choose-from-list on the form opens
            // unchanged.
            if (ev.ChooseFromListUID == "CFLMICodes")
            {
                var cFLMICodes = cFLs.Item(ev.ChooseFromListUID);
                List<string> listOfMiCodes = PlantMaintenanceTools.GetData(MeterReadingResources.GetEffectiveMeterMiCodesWithEmReadings);
                // With no eligible codes, the list is cancelled by stopping the event from
                // bubbling, and a status bar message is shown instead of an empty list.
                if (listOfMiCodes.Count == 0)
                {
                    SetBubbleEvent(false);
                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoMiCodesAvailable");
                }
                else
                {
                    // Conditions are built on the Code field from the fetched code list, so only
                    // those codes appear in the list.
                    cFLMICodes.SetConditions(PlantMaintenanceTools.GetConditions(listOfMiCodes, "Code"));
                }
            }
        }
        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form FormReference = itemEvent.CurrentForm;
            ChooseFromListEvent ev = itemEvent.CFL_Event;
            var selObjects = ev.SelectedObjects;
            // Nothing is done in find mode or when the selection is null or has zero rows.
            if (FormReference.Mode != BoFormMode.fm_FIND_MODE && selObjects != null && selObjects.Rows.Count != 0 )
            {
                try
                {
                    // Freezing suppresses redraws while several data sources and the combo change;
                    // the finally block unfreezes the form even if loading throws.
                    FormReference.Freeze(true);
                    if (ev.ChooseFromListUID == "CFLMICodes")
                    {
                        // Only the first selected row is used, even if several rows were chosen.
                        var miCode = selObjects.GetValue("Code", 0).ToString();
                        if (!string.IsNullOrEmpty(miCode))
                        {
                            var dataSources = FormReference.DataSources;
                            var userDataSources = dataSources.UserDataSources;
                            var miCodeSource = userDataSources.Item(MP_FormItemUID.General.MiCode);
                            var meterTypeSource = userDataSources.Item(MP_FormItemUID.General.MeterType);
                            var meterUnitSource = userDataSources.Item(MP_FormItemUID.General.MeterUnit);

                            miCodeSource.ValueEx = miCode;
                            // Type and unit are cleared so values from the previously chosen code
                            // do not stay shown; the combo is refilled for the new code just
                            // below.
                            meterTypeSource.ValueEx = "";
                            meterUnitSource.ValueEx = "";
                            

                            // Both the history load and FillEmTypeCombo read the code from the
                            // MiCode data source assigned above, so that assignment must come
                            // first.
                            EffectiveMeterReadingsForm.LoadEfectiveMeterReadingsHistory(FormReference);
                            FillEmTypeCombo(FormReference);

                        }
                    }
                }
                finally
                {
                    FormReference.Freeze(false);
                }
            }
        }
        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form FormReference = itemEvent.CurrentForm;
            // The link next to the MI code opens the physical item master data, but only when a
            // code has been entered.
            if (itemEvent.ItemUID == MP_FormItemUID.General.MiCodeLnk)
            {
                var dataSources = FormReference.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var miCodeSource = userDataSources.Item(MP_FormItemUID.General.MiCode);
                if (!string.IsNullOrEmpty(miCodeSource.ValueEx))
                {
                    FormOpener.OpenMasterDataForm(MP_FormUID.PhysicalItem, miCodeSource.ValueEx, ObjectTypes.otMainItem);
                }
            }
        }
        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form FormReference = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == MP_FormItemUID.Matrix.ReadHisMtx)
            {
                // Each case reads a column of the ReadHisDt data table for the clicked row. Matrix
                // rows start at 1 and data table rows at 0, so clicking row 3 reads index 2.
                switch (itemEvent.ColUID)
                {
                    case (MP_FormItemUID.Matrix.ReadingDoc):
                        {
                            string docColUID = "DocEntry";
                            int row = itemEvent.Row - 1;
                            var dataSources = FormReference.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("ReadHisDt");
                            var docEntry = dataTable.GetValue(docColUID, row).ToString();
                            if (!string.IsNullOrWhiteSpace(docEntry))
                            {
                                FormOpener.OpenDocumentForm(MP_FormUID.MetersReadings, docEntry, ObjectTypes.otMeterReading);
                                // The linked form has already been opened here, so the default
                                // link handling is cancelled. When the cell value is blank, the
                                // event bubbles on unchanged.
                                this.SetBubbleEvent(false);
                            }
                            break;
                        }
                    case (MP_FormItemUID.Matrix.MoDocNum):
                        {
                            string docColUID = "MoDocEntry";
                            int row = itemEvent.Row - 1;
                            var dataSources = FormReference.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("ReadHisDt");
                            var docEntry = dataTable.GetValue(docColUID, row).ToString();
                            if (!string.IsNullOrWhiteSpace(docEntry))
                            {
                                FormOpener.OpenDocumentForm(MP_FormUID.MainItemProcessOrder, docEntry, ObjectTypes.otOrder);
                                this.SetBubbleEvent(false);
                            }
                            break;
                        }
                    // Opens the physical item master data for the MI code stored in the clicked
                    // row.
                    case (MP_FormItemUID.Matrix.PhMICode):
                        {
                            string docColUID = "PhysicalMICode";
                            int row = itemEvent.Row - 1;
                            var dataSources = FormReference.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("ReadHisDt");
                            var miCode = dataTable.GetValue(docColUID, row).ToString();
                            if (!string.IsNullOrWhiteSpace(miCode))
                            {
                                FormOpener.OpenMasterDataForm(MP_FormUID.PhysicalItem, miCode, ObjectTypes.otMainItem);
                                this.SetBubbleEvent(false);
                            }
                            break;
                        }
                    // Link presses on other columns keep their default behaviour.
                    default: 
                        break;
                }
                
            }
          
        }
        [Log]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == MP_FormItemUID.Combos.MetTypeCmb)
            {
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var meterTypeSource = userDataSources.Item(MP_FormItemUID.General.MeterType);
                var meterUnitSource = userDataSources.Item(MP_FormItemUID.General.MeterUnit);

                // The unit is looked up from the newly selected meter type, and the history is
                // then reloaded with the changed filter.
                meterUnitSource.ValueEx = EffectiveMeterReadingsForm.GetMeterUnit(meterTypeSource.ValueEx); 

                EffectiveMeterReadingsForm.LoadEfectiveMeterReadingsHistory(form);

            }
        }
        [Log]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == MP_FormItemUID.Buttons.ClosBtn)
            {
                // The close button closes the form after the click has been processed.
                form.Close();
            }

        }
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only when the form type exactly equals the effective meter readings
            // prefix; despite the variable name, this decides whether the handler runs.
            bool BubbleEvent = itemEvent.FormTypeEx == MP_FormUID_Prefix.EffectiveMetersReadings;
            return BubbleEvent;
        }
        /// <summary>
        /// Replaces the meter type combo's valid values with the types returned for the MI code
        /// currently in the data source; an empty code is passed through to the query as is.
        /// </summary>
        private void FillEmTypeCombo(Form form)
        {
            var items = form.Items;
            var comboBoxItem = items.Item(MP_FormItemUID.Combos.MetTypeCmb);
            var comboBoxSpecific = comboBoxItem.Specific as ComboBox;
            var comboBoxValides = comboBoxSpecific.ValidValues;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var miCodeSource = userDataSources.Item(MP_FormItemUID.General.MiCode);
            var miCode = miCodeSource.ValueEx;
            var listOfData = PlantMaintenanceTools.GetData(MeterReadingResources.GetEffectiveMeterEmTypesForMiCode, miCode);
            try
            {
                // Values are removed from the last index down so that the remaining indices do not
                // shift; with three values, indices 2, 1 and 0 are removed in that order.
                for (int i = comboBoxValides.Count - 1; i >= 0; i--)
                    comboBoxValides.Remove(i, BoSearchKey.psk_Index);
                // Each type is added as both its value and its description.
                foreach (string data in listOfData)
                    comboBoxValides.Add(data, data);
            }
            finally
            {
                // The COM objects obtained above are released in finally, so they are freed even
                // if removing or adding values fails; the fetched list is a managed list and is
                // not released.
                Memory.ReleaseComObject(comboBoxValides, comboBoxSpecific, comboBoxItem, items);
                Memory.ReleaseComObject(miCodeSource,  userDataSources, dataSources);
            }
        }
    }
}
