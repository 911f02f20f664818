/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_EfMetReads", which show the
 * effective meter reading history of one main item code. Before the choose-from-list opens, it is
 * limited to codes that have effective meter readings. After a pick, the code goes into the form's
 * "MiCode" user data source, meter type and unit are cleared, the history is reloaded and the
 * meter type combo is refilled. Choosing a meter type sets the unit and reloads the history, so
 * the "MiCode", "MeterType" and "MeterUnit" user data sources are the state these handlers share.
 * Link buttons and matrix link columns open the related main item, reading or order forms, and
 * each handler releases the COM objects it obtains in finally blocks.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReadingReports.EffectiveMeterReadingsHistory
{
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.UI;
    using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading;
    using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReadingReports.EffectiveMeterReadingsHistory;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;
    using System.Collections.Generic;
    using System;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;

    /// <summary>
    /// Uses the same form type string that HandleEvent compares against, so a change to the form
    /// type has to be made in both places.
    /// </summary>
    [EnableEvent("DORBEFEN_EfMetReads")]
    internal class EffectiveMeterReadingsEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public EffectiveMeterReadingsEventHandler()
        {
        }


        /// <summary>
        /// Runs before a choose-from-list opens and narrows the "CFLMICodes" list to the codes
        /// returned by the effective meter MI code query; other lists open unchanged.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
                ChooseFromListCollection chooseFromLists = form.ChooseFromLists;

                try
                {
                    // Only "CFLMICodes" is handled here; any other list UID falls through with no
                    // conditions set.
                    switch (chooseFromListEvent.ChooseFromListUID)
                    {
                        case "CFLMICodes":
                            ChooseFromList micodeCfl = chooseFromLists.Item(chooseFromListEvent.ChooseFromListUID);
                            try
                            {
                                // Fetches the allowed codes as plain strings; the result is used
                                // both to decide whether the list may open at all and to build its
                                // filter.
                                List<string> micodes = PlantMaintenanceTools.GetData(MeterReadingResources.GetEffectiveMeterMiCodesWithEmReadings, true);
                                // An empty result would otherwise give a condition set that
                                // matches nothing or everything, so the event is stopped from
                                // bubbling and the list does not open. A status bar message
                                // explains why, and the conditions are set only when at least one
                                // code exists.
                                if (micodes.Count == 0)
                                {
                                    this.SetBubbleEvent(false);
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoMiCodesAvailable");
                                }
                                else
                                    micodeCfl.SetConditions(PlantMaintenanceTools.GetConditions(micodes, "Code"));
                            }
                            finally
                            {
                                // The list object is released inside its own finally so it is
                                // freed even when the query or SetConditions throws.
                                Memory.ReleaseComObject(micodeCfl);
                            }
                            break;

                    }
                }
                finally
                {
                    // The event, the list collection and the form are released after the switch in
                    // every case, including when no list matched.
                    Memory.ReleaseComObject(chooseFromListEvent);
                    Memory.ReleaseComObject(chooseFromLists);
                    Memory.ReleaseComObject(form);
                }

            }
            catch (Exception exc)
            {
                throw;
            }
        }
        /// <summary>
        /// Runs after the user picks from a choose-from-list and loads the history for the chosen
        /// main item code.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
                DataTable dataTable = chooseFromListEvent.SelectedObjects;

                try
                {
                    // In find mode the pick is left to the default handling, and no data sources
                    // are written and no history is loaded.
                    if (form.Mode != BoFormMode.fm_FIND_MODE)
                    {
                        // SelectedObjects can be null when the user closes the list without
                        // choosing, so the rows are only read when a table is present.
                        if (dataTable != null)
                        {
                            DataRows rows = dataTable.Rows;
                            try
                            {
                                // An empty selection does nothing, which also keeps GetValue at
                                // row 0 below from failing.
                                if (
                                    rows.Count != 0
                                    )
                                {

                                    try
                                    {
                                        // Freezing stops the form from redrawing after each of the
                                        // several data source and combo updates. The matching
                                        // unfreeze is in finally so an exception cannot leave the
                                        // form frozen.
                                        form.Freeze(true);


                                        switch (chooseFromListEvent.ChooseFromListUID)
                                        {
                                            case "CFLMICodes":
                                                // Only the first selected row is used; if several
                                                // codes were selected, the rest are ignored.
                                                string code = dataTable.GetValue("Code", 0).ToString();
                                                if (!string.IsNullOrEmpty(code))
                                                {

                                                    DataSource dataSources = form.DataSources;
                                                    UserDataSources userDataSources = dataSources.UserDataSources;
                                                    UserDataSource userDataSourceMiCode = userDataSources.Item("MiCode");
                                                    UserDataSource userDataSourceMeterType = userDataSources.Item("MeterType");
                                                    UserDataSource userDataSourceMeterUnit = userDataSources.Item("MeterUnit");
                                                    try
                                                    {
                                                        // The code must be written before the reload and
                                                        // before FillEmTypeCombo, because both read the
                                                        // current "MiCode" value from the form.
                                                        userDataSourceMiCode.ValueEx = code;
                                                        // Meter type and unit are cleared so a type picked
                                                        // for the previous code does not filter the new
                                                        // code's history; the user then picks a type from
                                                        // the refilled combo.
                                                        userDataSourceMeterType.ValueEx = "";
                                                        userDataSourceMeterUnit.ValueEx = "";
                                                        EffectiveMeterReadingsForm.LoadEfectiveMeterReadingsHistory(form);
                                                        FillEmTypeCombo(form);
                                                    }
                                                    finally
                                                    {
                                                        // Released in the reverse order of acquisition: the
                                                        // individual sources first, then their collections.
                                                        Memory.ReleaseComObject(userDataSourceMeterUnit); Memory.ReleaseComObject(userDataSourceMeterType); Memory.ReleaseComObject(userDataSourceMiCode);
                                                        Memory.ReleaseComObject(userDataSources);
                                                        Memory.ReleaseComObject(dataSources);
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
                }
                finally
                {
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(chooseFromListEvent);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs before an item is pressed; for the "MiCodeLnk" link it opens the main item master
        /// data form for the code currently on the form.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    switch (itemEvent.ItemUID)
                    {

                        case "MiCodeLnk":

                            DataSource dataSources = form.DataSources;
                            UserDataSources userDataSources = dataSources.UserDataSources;
                            UserDataSource userDataSourceMiCode = userDataSources.Item("MiCode");
                            try
                            {
                                // With no code chosen yet the press does nothing, and the event is
                                // not cancelled in either case.
                                if (!string.IsNullOrEmpty(userDataSourceMiCode.ValueEx))
                                {
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", userDataSourceMiCode.ValueEx, ObjectTypes.MainItem, false);
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(userDataSourceMiCode);
                                Memory.ReleaseComObject(userDataSources);
                                Memory.ReleaseComObject(dataSources);
                            }
                            break;

                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs before a link arrow in the "ReadHisMtx" matrix is followed and opens the target
        /// form that matches the clicked column. The key is read from the "ReadHisDt" data table
        /// that backs the matrix.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    switch (itemEvent.ItemUID)
                    {
                        case "ReadHisMtx":
                            switch (itemEvent.ColUID)
                            {
                                case "ReadingDoc":
                                    {
                                        string columnKeyFieldName = "DocEntry";
                                        // Matrix rows are 1-based and data table rows are 0-based,
                                        // so clicking the third matrix row reads index 2 of the
                                        // table.
                                        int row = itemEvent.Row - 1;
                                        DataSource dataSources = form.DataSources;
                                        DataTables dataTables = dataSources.DataTables;
                                        DataTable dataTable = dataTables.Item("ReadHisDt");
                                        try
                                        {
                                            // The key comes from the hidden "DocEntry" column, not
                                            // from the value shown in the link cell.
                                            string Doc = dataTable.GetValue(columnKeyFieldName, row).ToString();

                                            // A blank key leaves the event bubbling, so the
                                            // default link handling still runs for that row.
                                            if (!string.IsNullOrWhiteSpace(Doc))
                                            {
                                                FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", Doc, ObjectTypes.MeterRead);
                                                // Bubbling is stopped only after the custom form has
                                                // been opened, so the default link target does not
                                                // open a second form.
                                                this.SetBubbleEvent(false);
                                            }
                                        }
                                        finally
                                        {
                                            Memory.ReleaseComObject(dataTable);
                                            Memory.ReleaseComObject(dataTables);
                                            Memory.ReleaseComObject(dataSources);
                                        }
                                        break;
                                    }
                                // The column shows an order number, but the order is opened by the
                                // "MoDocEntry" key from the same table row.
                                case "MoDocNum":
                                    {
                                        string columnKeyFieldName = "MoDocEntry";
                                        int row = itemEvent.Row - 1;
                                        DataSource dataSources = form.DataSources;
                                        DataTables dataTables = dataSources.DataTables;
                                        DataTable dataTable = dataTables.Item("ReadHisDt");
                                        try
                                        {
                                            string Doc = dataTable.GetValue(columnKeyFieldName, row).ToString();

                                            if (!string.IsNullOrWhiteSpace(Doc))
                                            {
                                                // This opens the "DORBEFEN_MainOrd" form with
                                                // ObjectTypes.ProductionOrder as its object type.
                                                FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", Doc, ObjectTypes.ProductionOrder);
                                                this.SetBubbleEvent(false);
                                            }
                                        }
                                        finally
                                        {
                                            Memory.ReleaseComObject(dataTable);
                                            Memory.ReleaseComObject(dataTables);
                                            Memory.ReleaseComObject(dataSources);
                                        }
                                        break;
                                    }
                                // Opens the main item master data form for the physical MI code
                                // stored in that row, using the same blank check and bubble rule
                                // as the other columns.
                                case "PhMICode":
                                    {

                                        string columnKeyFieldName = "PhysicalMICode";
                                        int row = itemEvent.Row - 1;
                                        DataSource dataSources = form.DataSources;
                                        DataTables dataTables = dataSources.DataTables;
                                        DataTable dataTable = dataTables.Item("ReadHisDt");
                                        try
                                        {
                                            string mainItem = dataTable.GetValue(columnKeyFieldName, row).ToString();

                                            if (!string.IsNullOrWhiteSpace(mainItem))
                                            {
                                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", mainItem, ObjectTypes.MainItem);
                                                this.SetBubbleEvent(false);
                                            }
                                        }
                                        finally
                                        {
                                            Memory.ReleaseComObject(dataTable);
                                            Memory.ReleaseComObject(dataTables);
                                            Memory.ReleaseComObject(dataSources);
                                        }
                                        break;

                                    }


                            }
                            // Clicks on other columns or other matrices do nothing and keep their
                            // default link behaviour.
                            break;

                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Runs after a value is chosen in the "MetTypeCmb" combo and refreshes the unit and the
        /// history for that meter type.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    switch (itemEvent.ItemUID)
                    {
                        case "MetTypeCmb":


                            DataSource dataSources = form.DataSources;
                            UserDataSources userDataSources = dataSources.UserDataSources;
                            UserDataSource userDataSourceMeterType = userDataSources.Item("MeterType");
                            UserDataSource userDataSourceMeterUnit = userDataSources.Item("MeterUnit");
                            try
                            {
                                // The unit is derived from the selected type before the reload, so
                                // the history is loaded with a matching type and unit pair.
                                userDataSourceMeterUnit.ValueEx = EffectiveMeterReadingsForm.GetMeterUnit(userDataSourceMeterType.ValueEx);
                                EffectiveMeterReadingsForm.LoadEfectiveMeterReadingsHistory(form);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(userDataSourceMeterUnit);
                                Memory.ReleaseComObject(userDataSourceMeterType);
                                Memory.ReleaseComObject(userDataSources);
                                Memory.ReleaseComObject(dataSources);
                            }
                            break;
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Closes the form when its "ClosBtn" item is clicked; clicks on other items are ignored.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemUID == "ClosBtn")
                    {
                        form.Close();
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Restricts this handler to events raised by forms of type "DORBEFEN_EfMetReads".
        /// </summary>
        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_EfMetReads";
        }

        /// <summary>
        /// Rebuilds the meter type combo's valid values from the meter types found for the main
        /// item code currently in the "MiCode" user data source.
        /// </summary>
        private void FillEmTypeCombo(Form form)
        {
            Items frmItems = form.Items;
            SAPbouiCOM.Item emTypeCmbItem = frmItems.Item("MetTypeCmb");
            ComboBox emTypeCmb = emTypeCmbItem.Specific as ComboBox;
            ValidValues emTypeValidVals = emTypeCmb.ValidValues;

            DataSource dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource userDataSourceMiCode = userDataSources.Item("MiCode");

            // The query result depends on "MiCode", so this method must run only after a new code
            // has been written to that data source.
            List<string> emTypes = PlantMaintenanceTools.GetData(MeterReadingResources.GetEffectiveMeterEmTypesForMiCode, userDataSourceMiCode.ValueEx, true);

            try
            {
                // Values are removed from the last index down, because removing by index shifts
                // later entries forward. With three values, removing index 0 first would move the
                // old index 2 to index 1, and a later Remove(2) would then fail.
                for (int i = emTypeValidVals.Count - 1; i >= 0; i--)
                {
                    emTypeValidVals.Remove(i, BoSearchKey.psk_Index);
                }

                // Each type is added with its own text as both value and description. A new code
                // with no meter types leaves the combo empty.
                foreach (string emType in emTypes)
                {
                    emTypeValidVals.Add(emType, emType);
                }


            }

            finally
            {
                // The combo's COM objects and the data source objects are released in two calls,
                // each listed from the innermost object outward.
                Memory.ReleaseComObject(emTypeValidVals, emTypeCmb, emTypeCmbItem, frmItems);
                Memory.ReleaseComObject(userDataSourceMiCode, userDataSources, dataSources);

            }
        }
    }
}
