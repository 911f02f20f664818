/*
 * Handles item events for forms of type "DORBEFEN_EfMetReads", which show the effective meter
 * reading history for a maintainable item (MI) code. Before the "CFLMICodes" list opens, it is
 * limited to MI codes that have effective meter readings. Choosing a code stores it, clears the
 * meter type and unit, reloads the history and rebuilds the meter type combo. Choosing a meter
 * type then fills in its unit and reloads the history again. Link buttons and matrix links open
 * the related item, reading or order forms, and each handler releases the COM objects it took in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Views;
using CylaLia.Core.UI.Views.Queries;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReadingReports.EffectiveMeterReadingsHistory;
using SAPbouiCOM;
using Application = System.Windows.Forms.Application;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReadingReports.EffectiveMeterReadingsHistory
{
    /// <summary>
    /// The form type named here is the same string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_EfMetReads")]
    class EffectiveMeterReadingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Before the MI code list opens, it fetches the MI codes that have effective meter
        /// readings and turns them into conditions on the list's "Code" field. If there are no such
        /// codes, it passes false to SetBubbleEvent and shows a status message instead of setting
        /// conditions. Other list UIDs pass through untouched.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
            ChooseFromListCollection chooseFromListCollection = form.ChooseFromLists;

            try
            {
                string chooseFromListUID = chooseFromListEvent.ChooseFromListUID;

                switch (chooseFromListUID)
                {
                    case "CFLMICodes":
                        ChooseFromList oCFL = chooseFromListCollection.Item(chooseFromListEvent.ChooseFromListUID);

                        try
                        {
                            List<string> miCodesAvailable = PlantMaintenanceTools.GetData(MeterReading.MeterReadingResources.GetEffectiveMeterMiCodesWithEmReadings, true);

                            // An empty result stops here and does not set conditions, so the user
                            // gets the message rather than an empty selection.
                            if (miCodesAvailable.Count == 0)
                            {
                                SetBubbleEvent(false);
                                StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoMiCodesAvailable");
                                return;
                            }

                            oCFL.SetConditions(CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.PlantMaintenanceTools.GetConditions(miCodesAvailable, "Code"));
                        }
                        finally
                        {
                            // The inner finally releases the list object on every path, including
                            // the early return for an empty result. The outer finally then
                            // releases the event, the collection and the form.
                            Memory.ReleaseComObject(oCFL);
                        }
                        break;
                    default:
                        break;
                }
            }

            finally
            {
                Memory.ReleaseComObject(chooseFromListEvent);
                Memory.ReleaseComObject(chooseFromListCollection);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Applies a chosen MI code to the form. It does nothing in find mode, when there is no
        /// selection table, when no row was selected, or when the first row's Code is empty.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
            DataTable cfl_Detali = chooseFromListEvent.SelectedObjects;

            try
            {
                if (form.Mode == BoFormMode.fm_FIND_MODE) // do not perform link in FIND MODE 
                    return;

                if (cfl_Detali == null)
                    return;

                DataRows dataRows = cfl_Detali.Rows;

                try
                {
                    if (dataRows.Count == 0) // return if there is no row selected 
                        return;

                    try
                    {
                        // The form stays frozen while the data sources, history and combo are
                        // updated. The finally unfreezes it even when the empty-code check returns
                        // early.
                        form.Freeze(true);

                        string choosefromListUID = chooseFromListEvent.ChooseFromListUID;

                        switch (choosefromListUID)
                        {
                            case "CFLMICodes":
                                // Only the first selected row is used. Any further rows picked in
                                // the list are ignored.
                                string resultObject = cfl_Detali.GetValue("Code", 0).ToString();

                                if (string.IsNullOrEmpty(resultObject))
                                    return;

                                DataSource dataSource = form.DataSources;
                                UserDataSources userDataSources = dataSource.UserDataSources;
                                UserDataSource udsMiCode = userDataSources.Item("MiCode");
                                UserDataSource udsEMTyp = userDataSources.Item("MeterType");
                                UserDataSource udsMUnit = userDataSources.Item("MeterUnit");

                                try
                                {
                                    // The meter type and unit are blanked because they belong to
                                    // the previous code. FillEmTypeCombo reads MiCode from this
                                    // data source, so the code has to be written before that call.
                                    udsMiCode.ValueEx = resultObject;
                                    udsEMTyp.ValueEx = "";
                                    udsMUnit.ValueEx = "";

                                    EffectiveMeterReadingsForm.LoadEfectiveMeterReadingsHistory(form);
                                    FillEmTypeCombo(form);
                                }

                                finally
                                {
                                    // The data source objects are released together in one call
                                    // once the reload and the combo refill have finished or
                                    // failed.
                                    Memory.ReleaseComObject(new object[] { udsMUnit, udsEMTyp, udsMiCode, userDataSources, dataSource });
                                }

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
                    Memory.ReleaseComObject(dataRows);
                }
            }

            finally
            {
                Memory.ReleaseComObject(cfl_Detali);
                Memory.ReleaseComObject(chooseFromListEvent);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The "MiCodeLnk" button opens the maintainable item master data form for the code stored
        /// in the "MiCode" data source. When no code is stored, nothing opens and the event is left
        /// as is.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "MiCodeLnk":

                        DataSource dataSource = form.DataSources;
                        UserDataSources userDataSources = dataSource.UserDataSources;
                        UserDataSource udsMiCode = userDataSources.Item("MiCode");

                        try
                        {
                            if (string.IsNullOrEmpty(udsMiCode.ValueEx))
                                // do not open form if there is no MiCode passed in UserDataSource
                                break;

                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", udsMiCode.ValueEx, ObjectTypes.MaintainableItem, false);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(new object[] {udsMiCode, userDataSources, dataSource});
                        }

                        break;
                    default: break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Handles link clicks in the "ReadHisMtx" matrix. Each linked column maps to a key column
        /// in the "ReadHisDt" data table. A non-blank key opens the matching form and calls
        /// SetBubbleEvent(false). A blank key just breaks out, so the bubble flag is left as it
        /// was.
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
                        case "ReadingDoc":
                            string emReadColUID = "DocEntry";
                            // Matrix rows count from 1 and data table rows from 0. A click on
                            // matrix row 3, for example, reads data table row 2. This relies on
                            // the matrix showing the data table rows in the same order.
                            int emReadRow = itemEvent.Row - 1;
                            DataSource dataSourceEmRead = form.DataSources;
                            DataTables dtsEmRead = dataSourceEmRead.DataTables;
                            DataTable dtEmRead = dtsEmRead.Item("ReadHisDt");

                            try
                            {
                                // The break statements inside this try still run the finally block
                                // before leaving the switch. That way the data table objects are
                                // released whether or not a form was opened.
                                var emReadDocEntry = dtEmRead.GetValue(emReadColUID, emReadRow).ToString();

                                if (string.IsNullOrWhiteSpace(emReadDocEntry))
                                    break;

                                CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", emReadDocEntry, ObjectTypes.MeterReading);
                                SetBubbleEvent(false);
                                break;
                            }
                            finally
                            {
                                Memory.ReleaseComObject(new object[] { dtEmRead, dtsEmRead, dataSourceEmRead });
                            }

                        // Works like the reading document case, but takes the key from
                        // "MoDocEntry" and opens the maintenance order form.
                        case "MoDocNum":
                            string prodOrdColUID = "MoDocEntry";
                            int prodOrdRow = itemEvent.Row - 1;
                            DataSource dataSourceProd = form.DataSources;
                            DataTables dtsProd = dataSourceProd.DataTables;
                            DataTable dtProd = dtsProd.Item("ReadHisDt");

                            try
                            {
                                var prodOrdDocEntry = dtProd.GetValue(prodOrdColUID, prodOrdRow).ToString();

                                if (string.IsNullOrWhiteSpace(prodOrdDocEntry))
                                    break;

                                CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", prodOrdDocEntry, ObjectTypes.MaintenanceOrder);

                                SetBubbleEvent(false);
                                break;
                            }
                            finally
                            {
                                Memory.ReleaseComObject(new object[] { dtProd, dtsProd, dataSourceProd });
                            }

                        // Works like the cases above, but takes the item code from
                        // "PhysicalMICode" and opens the maintainable item master data form.
                        case "PhMICode":
                            string miCodeColUID = "PhysicalMICode";
                            int miCodeRow = itemEvent.Row - 1;
                            DataSource dataSourceMiCode = form.DataSources;
                            DataTables dtsMiCode = dataSourceMiCode.DataTables;
                            DataTable dtMiCode = dtsMiCode.Item("ReadHisDt");

                            try
                            {
                                var miCodeDocEntry = dtMiCode.GetValue(miCodeColUID, miCodeRow).ToString();

                                if (string.IsNullOrWhiteSpace(miCodeDocEntry))
                                    break;

                                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", miCodeDocEntry, ObjectTypes.MaintainableItem);

                                SetBubbleEvent(false);
                                break;
                            }
                            finally
                            {
                                Memory.ReleaseComObject(new object[] { dtMiCode, dtsMiCode, dataSourceMiCode });
                            }


                        default:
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
        /// When a meter type is picked in "MetTypeCmb", the unit for that type is written to
        /// "MeterUnit" before the history is reloaded. The same data source objects are released
        /// afterwards.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "MetTypeCmb":
                        DataSource dataSource = form.DataSources;
                        UserDataSources userDataSources = dataSource.UserDataSources;
                        UserDataSource udsMeterType = userDataSources.Item("MeterType");
                        UserDataSource udsMeterUnit = userDataSources.Item("MeterUnit");

                        try
                        {
                            udsMeterUnit.ValueEx = EffectiveMeterReadingsForm.GetMeterUnit(udsMeterType.ValueEx);
                            EffectiveMeterReadingsForm.LoadEfectiveMeterReadingsHistory(form);
                        }

                        finally
                        {
                            Memory.ReleaseComObject(new object[] { udsMeterUnit, udsMeterType, userDataSources, dataSource});
                        }

                        break;
                    default: break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The "ClosBtn" click closes the form. The form reference is still released afterwards in
        /// the finally block.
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
        /// Returns true only for events from forms of this handler's form type, so events from
        /// other forms are not handled here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_EfMetReads";
        }

        /// <summary>
        /// Rebuilds the valid values of "MetTypeCmb" from the effective meter types found for the
        /// MI code currently stored in the "MiCode" data source. It is called after a new MI code
        /// is chosen.
        /// </summary>
        private void FillEmTypeCombo(Form form)
        {
            Items items = form.Items;
            Item emTypeItem = items.Item("MetTypeCmb");

            ComboBox emTypeCombo = emTypeItem.Specific as ComboBox;
            ValidValues emTypeValidValues = emTypeCombo.ValidValues;

            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource miCode = userDataSources.Item("MiCode");

            // The query is keyed by the MiCode value that OnChooseFromListAfter has just written.
            // Each returned type becomes a combo entry.
            List<string> EmTypes =
                PlantMaintenanceTools.GetData(
                    MeterReading.MeterReadingResources.GetEffectiveMeterEmTypesForMiCode, miCode.ValueEx, true);

            try
            {
                // Removes entries by index from the last one down. With 3 entries it removes
                // indices 2, 1 and 0, so earlier indices never shift while removal is still going
                // on.
                for (int i = emTypeValidValues.Count - 1; i >= 0; i--)
                {
                    emTypeValidValues.Remove(i, BoSearchKey.psk_Index);
                }

                foreach (var emType in EmTypes)
                {
                    // Each entry uses the meter type string as both its value and its description.
                    emTypeValidValues.Add(emType, emType);
                }
            }

            finally
            {
                // Releases the combo objects and the data source objects in separate calls, each
                // roughly from child to parent.
                Memory.ReleaseComObject(new object[] {emTypeValidValues, emTypeCombo, emTypeItem, items});
                Memory.ReleaseComObject(new object[] {miCode, userDataSources, dataSource });
            }
        }
    }
}
