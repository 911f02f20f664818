/*
 * Event handler for the release-maintenance-orders form. It keeps the form's filter values in user
 * data sources and reloads the order matrix whenever a filter changes. Choose-from-list picks fill
 * document entry/number or schedule-code pairs, validation clears a range bound when its text box
 * is emptied, and combo selections refresh dependent combos before reloading. Matrix link clicks
 * open the linked order, item, template, schedule, class or category form. Most COM objects
 * fetched from the form are released through Memory.ReleaseComObject in finally blocks, in reverse
 * order of acquisition.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.ReleaseMaintenanceOrders;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.ReleaseMaintenanceOrders
{
    /// <summary>
    /// Handles item events for the form type DORBEFEN_RelMainOrders; HandleEvent compares against
    /// the same string, so both must be changed together if the form type is renamed.
    /// </summary>
    [EnableEvent("DORBEFEN_RelMainOrders")]
    class ReleaseMaintenanceOrdersEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// After a value is validated in either maintenance-order range box, this clears the hidden
        /// entry and document-number values of any bound whose text box is now blank. A deleted
        /// bound therefore no longer filters the list. Non-blank text is left alone here, because
        /// those hidden values are only filled by the choose-from-list handler.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var items = form.Items;
            // Both range text boxes are read together so that either bound can be cleared,
            // whichever box raised the validation.
            var MOFromEditTextItem = items.Item("MOFrTbx");
            var MOFromEditText = (SAPbouiCOM.EditText)MOFromEditTextItem.Specific;
            var MOToEditTextItem = items.Item("MOToTbx");
            var MOToEditText = (SAPbouiCOM.EditText)MOToEditTextItem.Specific;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            // These four user data sources hold the picked document entry and number for the From
            // and To bounds; the loader presumably filters on them, and they are the only state
            // this method touches.
            var userDataSourceFromEntry = userDataSources.Item("MOFromDent");
            var userDataSourceToEntry = userDataSources.Item("MOToDent");
            var userDataSourceFromDocNum = userDataSources.Item("MOFromDnum");
            var userDataSourceToDocNum = userDataSources.Item("MOToDnum");

            try
            {
                var MOFromDoc = MOFromEditText.Value;
                var MOToDoc = MOToEditText.Value;

                // Whitespace counts as empty, so a box holding only spaces clears its bound just
                // like an empty one.
                if (string.IsNullOrWhiteSpace(MOFromDoc))
                {
                    // Both the entry and the number are cleared together so the pair never
                    // disagrees; clearing only one would leave a half-set bound.
                    userDataSourceFromEntry.ValueEx = "";
                    userDataSourceFromDocNum.ValueEx = "";
                }
                if (string.IsNullOrWhiteSpace(MOToDoc))
                {
                    userDataSourceToEntry.ValueEx = "";
                    userDataSourceToDocNum.ValueEx = "";
                }
            }
            finally
            {
                // Releases run in reverse order of acquisition, from leaf data sources up to the
                // form, and sit in finally so the references are freed even if reading a value
                // throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourceToDocNum);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourceFromDocNum);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourceToEntry);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourceFromEntry);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(MOToEditText);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(MOToEditTextItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(MOFromEditText);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(MOFromEditTextItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Copies the first row picked in a choose-from-list into the matching filter data sources,
        /// then reloads the order matrix. Early returns happen in find mode, with no selection,
        /// with zero rows, or with a blank key; in each of these nothing is written and
        /// LoadMaintenanceOrders is not called. The nested finally blocks still unfreeze the form
        /// and release every object.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var CFLEvent = itemEvent.CFL_Event;
            var dataTable = CFLEvent.SelectedObjects;

            try
            {

                // In find mode the pick is ignored entirely, before any rows are read or the form
                // is frozen.
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                {
                    return;
                }

                // A null SelectedObjects means there is nothing to copy; returning here still
                // releases the event and form in the outer finally.
                if (dataTable == null)
                {
                    return;
                }

                var dataRows = dataTable.Rows;

                try
                {
                    // Zero selected rows returns early; the enclosing finally still releases the
                    // Rows object.
                    if (dataRows.Count == 0)
                    {
                        return;
                    }

                    try
                    {
                        // Freezing stops the form from repainting while several data sources
                        // change and the matrix reloads; the inner finally guarantees it is
                        // unfrozen even on an early return or exception.
                        form.Freeze(true);
                        // The list identifier decides which pair of data sources receives the
                        // pick; an unknown identifier writes nothing but still falls through to
                        // the reload below.
                        switch (CFLEvent.ChooseFromListUID)
                        {
                            case "CFL_MOsFrom":
                                {
                                    // Only row 0 is read, so if several objects are selected only
                                    // the first sets the bound.
                                    var docEntry = dataTable.GetValue("DocEntry", 0).ToString();
                                    // A blank DocEntry returns before LoadMaintenanceOrders, so
                                    // the matrix keeps its previous content.
                                    if (String.IsNullOrEmpty(docEntry))
                                    {
                                        return;
                                    }
                                    // The document number is stored next to the entry, presumably
                                    // so the box can show a readable number while filtering uses
                                    // the entry.
                                    var docNum = dataTable.GetValue("DocNum", 0).ToString();

                                    var dataSources = form.DataSources;
                                    var userDataSources = dataSources.UserDataSources;
                                    var userDataSourceEntry = userDataSources.Item("MOFromDent");
                                    var userDataSourceDocNum = userDataSources.Item("MOFromDnum");
                                    var userDataSourceShow = userDataSources.Item("ShowEnt");
                                    try
                                    {
                                        // Entry and number are written as a pair, matching the
                                        // pair cleared in OnValidateAfter.
                                        userDataSourceEntry.ValueEx = docEntry;
                                        userDataSourceDocNum.ValueEx = docNum;
                                        // ShowEnt is reset to empty whenever a filter changes;
                                        // every combo handler below does the same before
                                        // reloading.
                                        userDataSourceShow.ValueEx = "";
                                    }
                                    finally
                                    {
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourceShow);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourceDocNum);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourceEntry);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                                    }
                                }
                                break;
                            case "CFL_MOsTo":
                                {
                                    // Same handling as the From bound, but written to the To data
                                    // sources.
                                    var docEntry = dataTable.GetValue("DocEntry", 0).ToString();
                                    if (String.IsNullOrEmpty(docEntry))
                                    {
                                        return;
                                    }
                                    var docNum = dataTable.GetValue("DocNum", 0).ToString();

                                    var dataSources = form.DataSources;
                                    var userDataSources = dataSources.UserDataSources;
                                    var userDataSourceEntry = userDataSources.Item("MOToDent");
                                    var userDataSourceDocNum = userDataSources.Item("MOToDnum");
                                    var userDataSourceShow = userDataSources.Item("ShowEnt");
                                    try
                                    {
                                        userDataSourceEntry.ValueEx = docEntry;
                                        userDataSourceDocNum.ValueEx = docNum;
                                        userDataSourceShow.ValueEx = "";
                                    }
                                    finally
                                    {
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourceShow);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourceDocNum);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourceEntry);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                                    }
                                }
                                break;
                            // Preventive-maintenance schedule picks store only the Code column,
                            // with no separate number pair.
                            case "CFL_PMSchFrom":
                                {
                                    // As with the order picks, only the first selected row is used
                                    // and a blank code returns without reloading.
                                    var pmscode = dataTable.GetValue("Code", 0).ToString();
                                    if (String.IsNullOrEmpty(pmscode))
                                    {
                                        return;
                                    }

                                    var dataSources = form.DataSources;
                                    var userDataSources = dataSources.UserDataSources;
                                    var userDataSourcePMSchFrom = userDataSources.Item("PMSchFrom");
                                    var userDataSourceShow = userDataSources.Item("ShowEnt");
                                    try
                                    {
                                        // Only the schedule From bound and ShowEnt change; the
                                        // order range is left as it was.
                                        userDataSourcePMSchFrom.ValueEx = pmscode;
                                        userDataSourceShow.ValueEx = "";
                                    }
                                    finally
                                    {
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourceShow);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourcePMSchFrom);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                                    }
                                }
                                break;
                            case "CFL_PMSchTo":
                                {
                                    var pmscode = dataTable.GetValue("Code", 0).ToString();
                                    if (String.IsNullOrEmpty(pmscode))
                                    {
                                        return;
                                    }

                                    var dataSources = form.DataSources;
                                    var userDataSources = dataSources.UserDataSources;
                                    var userDataSourcePMSchTo = userDataSources.Item("PMSchTo");
                                    var userDataSourceShow = userDataSources.Item("ShowEnt");
                                    try
                                    {
                                        // Mirrors the From schedule case for the upper bound.
                                        userDataSourcePMSchTo.ValueEx = pmscode;
                                        userDataSourceShow.ValueEx = "";
                                    }
                                    finally
                                    {
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourceShow);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourcePMSchTo);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                                    }
                                }
                                break;
                        }
                        // Reached only when the switch did not return early; the reload runs while
                        // the form is still frozen.
                        ReleaseMaintenanceOrdersForm.LoadMaintenanceOrders(form);
                    }
                    finally
                    {
                        // Unfreezes on every path out of the inner try, including the early
                        // returns inside the switch cases.
                        form.Freeze(false);
                    }
                }
                finally
                {
                    // Rows is released separately because it was obtained after the null check and
                    // is outside the outer finally.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                }
            }
            finally
            {
                // These release whatever was fetched at the top of the method, even when the
                // method returned before the first try block did any work.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(CFLEvent);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
        }
        /// <summary>
        /// Runs after a button, check box or date box is pressed. The selection button toggles all
        /// rows, the status button updates statuses and reloads, and the date and show-entries
        /// items just reload. Any other item is ignored.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The base handler runs first, before the form is fetched.
            base.OnItemPressedAfter(FormUID, ref itemEvent);
            var form = itemEvent.CurrentForm;
            string itemID = itemEvent.ItemUID;
            switch (itemID)
            {
                // The toggle runs frozen so the matrix redraws once after all rows change, not
                // once per row.
                case "SelectBtn":
                    try
                    {
                        form.Freeze(true);
                        SelectDeselectResults(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;

                // Statuses are changed first and the list reloaded afterwards, so the matrix shows
                // the new statuses and drops rows the filter no longer matches; reversing the
                // calls would show stale data.
                case "ChgStBtn":
                    try
                    {
                        form.Freeze(true);
                        ReleaseMaintenanceOrdersForm.ChangeMOStatuses(form);
                        ReleaseMaintenanceOrdersForm.LoadMaintenanceOrders(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    break;

                // Pressing any of these date boxes or the show-entries check box only reloads the
                // list; no data source is reset here and the form is not frozen.
                case "CrDtFrTbx":
                case "CrDtToTbx":
                case "SStrtFrTbx":
                case "SStrtToTbx":
                case "ShwEntCbx":
                    ReleaseMaintenanceOrdersForm.LoadMaintenanceOrders(form);
                    break;

                default:
                    break;
            }
            // Released after the switch; it is not in a finally block, so an exception from one of
            // the calls above skips this release.
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
        }
        /// <summary>
        /// Handles link-arrow clicks in the MainOrdMtx matrix before the platform does. Each column
        /// maps to a column of the MOrdersDt data table and to a target form. A blank cell returns
        /// and leaves the event bubbling, while a non-blank cell opens the target and cancels
        /// bubbling. The form reference is released in the outer finally on every path.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // Links in any other item are not handled here and bubble normally.
                if (itemEvent.ItemUID == "MainOrdMtx")
                {
                    switch (itemEvent.ColUID)
                    {
                        case "MoDocNum":
                            {
                                // The matrix column and the data table column can have different
                                // names, so each case names the table column it reads.
                                string dataColumn = "MoDocEntry";
                                // The matrix row is one-based and the data table row is
                                // zero-based; a click on matrix row 3 reads table index 2.
                                int row = itemEvent.Row - 1;

                                var dataSources = form.DataSources;
                                var dataTables = dataSources.DataTables;
                                var dataTable = dataTables.Item("MOrdersDt");

                                try
                                {
                                    // The value is read from the data table, not from the matrix
                                    // cell, so it reflects what was last loaded into MOrdersDt.
                                    var valueItem = dataTable.GetValue(dataColumn, row).ToString();

                                    // A blank key leaves bubbling on, so the platform's default
                                    // link action still runs for an empty cell.
                                    if (String.IsNullOrWhiteSpace(valueItem))
                                    {
                                        return;
                                    }

                                    // Opens the maintenance order form for the document entry held
                                    // in that row.
                                    FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", valueItem, ObjectTypes.MaintenanceOrder);
                                    // Clearing bubbling after the form is opened stops the
                                    // platform's own link action from also running on this click.
                                    base.SetBubbleEvent(false);
                                }
                                finally
                                {
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                                }
                            }
                            break;
                        // Source order links use the same table but read the source order's entry
                        // column.
                        case "SrcMoDocNm":
                            {
                                string dataColumn = "SrcMoDocEn";
                                int row = itemEvent.Row - 1;

                                var dataSources = form.DataSources;
                                var dataTables = dataSources.DataTables;
                                var dataTable = dataTables.Item("MOrdersDt");

                                try
                                {
                                    var valueItem = dataTable.GetValue(dataColumn, row).ToString();

                                    if (String.IsNullOrWhiteSpace(valueItem))
                                    {
                                        return;
                                    }

                                    FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", valueItem, ObjectTypes.MaintenanceOrder);
                                    base.SetBubbleEvent(false);
                                }
                                finally
                                {
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                                }
                            }
                            break;
                        // Maintenance item links open master data by item code instead of a
                        // document by entry.
                        case "MICode":
                            {
                                string dataColumn = "MICode";
                                int row = itemEvent.Row - 1;

                                var dataSources = form.DataSources;
                                var dataTables = dataSources.DataTables;
                                var dataTable = dataTables.Item("MOrdersDt");

                                try
                                {
                                    var valueItem = dataTable.GetValue(dataColumn, row).ToString();

                                    if (String.IsNullOrWhiteSpace(valueItem))
                                    {
                                        return;
                                    }

                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", valueItem, ObjectTypes.MaintenanceItem);
                                    base.SetBubbleEvent(false);
                                }
                                finally
                                {
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                                }
                            }
                            break;
                        // Template links open the maintenance order template master data form by
                        // the template code in the row.
                        case "MoTemplate":
                            {
                                string dataColumn = "MoTemplate";
                                int row = itemEvent.Row - 1;

                                var dataSources = form.DataSources;
                                var dataTables = dataSources.DataTables;
                                var dataTable = dataTables.Item("MOrdersDt");

                                try
                                {
                                    var valueItem = dataTable.GetValue(dataColumn, row).ToString();

                                    if (String.IsNullOrWhiteSpace(valueItem))
                                    {
                                        return;
                                    }

                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", valueItem, ObjectTypes.MaintenanceOrderTemplate);
                                    base.SetBubbleEvent(false);
                                }
                                finally
                                {
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                                }
                            }
                            break;
                        // These three class columns share one case. The table column is MoClass
                        // for MoClass and MiClass for the other two columns.
                        case "MoClass":
                        case "MiClass":
                        case "SchClass":
                            {
                                var dataColumn1 = itemEvent.ColUID == "MoClass" ? "MoClass" : "MiClass";
                                int row1 = itemEvent.Row - 1;

                                var dataSources1 = form.DataSources;
                                var dataTables1 = dataSources1.DataTables;
                                var dataTable1 = dataTables1.Item("MOrdersDt");

                                try
                                {
                                    var valueItem1 = dataTable1.GetValue(dataColumn1, row1).ToString();

                                    // The cell value is only used as a guard here: a blank cell
                                    // returns with bubbling on, and a non-blank one opens the
                                    // class form.
                                    if (String.IsNullOrWhiteSpace(valueItem1))
                                    {
                                        return;
                                    }

                                    // The class form is loaded through the dispatcher without the
                                    // row's value, unlike the FormOpener calls above.
                                    FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                                    base.SetBubbleEvent(false);
                                }
                                finally
                                {
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable1);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables1);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources1);
                                }
                            }
                            break;
                        // Category links work like the class case: the order column reads
                        // MoCategory, the item column reads MiCategory, and the value only guards
                        // the dispatch.
                        case "MoCategory":
                        case "MiCategory":
                            {
                                var dataColumn2 = itemEvent.ColUID == "MoCategory" ? "MoCategory" : "MiCategory";
                                int row2 = itemEvent.Row - 1;

                                var dataSources2 = form.DataSources;
                                var dataTables2 = dataSources2.DataTables;
                                var dataTable2 = dataTables2.Item("MOrdersDt");

                                try
                                {
                                    var valueItem2 = dataTable2.GetValue(dataColumn2, row2).ToString();

                                    if (String.IsNullOrWhiteSpace(valueItem2))
                                    {
                                        return;
                                    }

                                    FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm();
                                    base.SetBubbleEvent(false);
                                }
                                finally
                                {
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable2);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables2);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources2);
                                }
                            }
                            break;
                        // This case has no braces, so its variables share the switch scope; that
                        // is why their names carry a Code suffix and differ from the earlier
                        // cases.
                        case "SchCode":
                            string dataColumnCode = "SchCode";
                            int rowCode = itemEvent.Row - 1;

                            var dataSourcesCode = form.DataSources;
                            var dataTablesCode = dataSourcesCode.DataTables;
                            var dataTableCode = dataTablesCode.Item("MOrdersDt");

                            try
                            {
                                string valueItem = dataTableCode.GetValue(dataColumnCode, rowCode).ToString();

                                if (String.IsNullOrWhiteSpace(valueItem))
                                {
                                    return;
                                }

                                // Opens the preventive maintenance schedule master data for the
                                // schedule code in that row.
                                FormOpener.OpenMasterDataForm("DORBEFEN_OPMS", valueItem, ObjectTypes.PreventiveMaintenanceSchedule);
                                base.SetBubbleEvent(false);
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTableCode);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTablesCode);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSourcesCode);
                            }
                            break;
                    }

                }
            }
            finally
            {
                // Runs on every path, including the early returns inside the cases.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Runs after a combo value is chosen. Each filter combo resets ShowEnt, refreshes any
        /// combos that depend on it, and then reloads the orders. Dependent combos are rebuilt
        /// before the reload so the list is filtered with their updated contents.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    // Changing the order class rebuilds the order category combo, whose choices
                    // depend on the class.
                    case "MoClassCbx":
                        // Freeze is called before the try block, so it is undone in the matching
                        // finally only once the data source lookups have succeeded.
                        form.Freeze(true);

                        var dataSources = form.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var userDataSourceShow = userDataSources.Item("ShowEnt");

                        try
                        {
                            userDataSourceShow.ValueEx = "";

                            // Runs inside the frozen section so the combo rebuild does not repaint
                            // item by item.
                            ReleaseMaintenanceOrdersForm.SetMOCategoriesComboBox(form);
                        }
                        finally
                        {
                            // The form is unfrozen before LoadMaintenanceOrders, so in these cases
                            // the reload runs unfrozen, unlike in the choose-from-list handler.
                            form.Freeze(false);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourceShow);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                        }
                        // The reload comes after the finally block, so it runs only if the
                        // category refresh did not throw.
                        ReleaseMaintenanceOrdersForm.LoadMaintenanceOrders(form);
                        break;
                    // Changing the item class rebuilds the item category combo first and then the
                    // other item combos, which may depend on the new category choices.
                    case "MiClassCbx":
                        form.Freeze(true);

                        var dataSources2 = form.DataSources;
                        var userDataSources2 = dataSources2.UserDataSources;
                        var userDataSourceShow2 = userDataSources2.Item("ShowEnt");

                        try
                        {
                            userDataSourceShow2.ValueEx = "";

                            ReleaseMaintenanceOrdersForm.SetMICategoriesComboBox(form);
                            ReleaseMaintenanceOrdersForm.SetMIComboBoxes(form);
                        }
                        finally
                        {
                            form.Freeze(false);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourceShow2);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources2);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources2);
                        }
                        ReleaseMaintenanceOrdersForm.LoadMaintenanceOrders(form);
                        break;
                    // Changing the item category rebuilds only the item combos below it; the
                    // category list itself stays as it is.
                    case "MiCategCbx":
                        form.Freeze(true);

                        var dataSources3 = form.DataSources;
                        var userDataSources3 = dataSources3.UserDataSources;
                        var userDataSourceShow3 = userDataSources3.Item("ShowEnt");

                        try
                        {
                            userDataSourceShow3.ValueEx = "";

                            ReleaseMaintenanceOrdersForm.SetMIComboBoxes(form);
                        }
                        finally
                        {
                            form.Freeze(false);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourceShow3);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources3);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources3);
                        }
                        ReleaseMaintenanceOrdersForm.LoadMaintenanceOrders(form);
                        break;
                    // These range combos have no dependent combos, so they only reset ShowEnt and
                    // reload, without freezing the form.
                    case "MoCategCbx":
                    case "MOTpFrCbx":
                    case "MOTpToCbx":
                    case "MOStFrCbx":
                    case "MOStToCbx":
                    case "MiCodFrCbx":
                    case "MiCodToCbx":
                    case "AsgToFrCbx":
                    case "AsgToToCbx":
                    case "CrByFrCbx":
                    case "CrByToCbx":

                        var dataSources4 = form.DataSources;
                        var userDataSources4 = dataSources4.UserDataSources;
                        var userDataSourceShow4 = userDataSources4.Item("ShowEnt");

                        try
                        {
                            userDataSourceShow4.ValueEx = "";

                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourceShow4);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources4);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources4);
                        }
                        ReleaseMaintenanceOrdersForm.LoadMaintenanceOrders(form);
                        break;
                    // The schedule class combo also only resets ShowEnt and reloads; its freeze
                    // covers just the single data source write.
                    case "PMClassCbx":
                        form.Freeze(true);

                        var dataSources5 = form.DataSources;
                        var userDataSources5 = dataSources5.UserDataSources;
                        var userDataSourceShow5 = userDataSources5.Item("ShowEnt");
                        try
                        {
                            userDataSourceShow5.ValueEx = "";
                        }
                        finally
                        {
                            form.Freeze(false);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourceShow5);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources5);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources5);
                        }
                        ReleaseMaintenanceOrdersForm.LoadMaintenanceOrders(form);
                        break;
                }
            }
            finally
            {
                // Combos not listed fall through the switch untouched, but the form is still
                // released here.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Limits this handler to events from forms of type DORBEFEN_RelMainOrders; all other
        /// forms' events are ignored.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RelMainOrders";
        }

        /// <summary>
        /// Toggles the Update flag on every row of MOrdersDt and redraws the matrix. If any row is
        /// not "Y", every row becomes "Y"; only when all rows are already "Y" do they all become
        /// "N". For example, rows Y, N, Y all become Y, and rows Y, Y, Y all become N.
        /// </summary>
        internal void SelectDeselectResults(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var resultsItem = items.Item("MainOrdMtx");
            var results = (SAPbouiCOM.Matrix)resultsItem.Specific;

            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var datatableItem = dataTables.Item("MOrdersDt");
            var datarows = datatableItem.Rows;

            try
            {
                // Starts as false, so an empty table or one where every row is "Y" leads to
                // clearing.
                bool selected = false;

                var countRows = datarows.Count;

                // Stops at the first row not marked "Y"; one such row is enough to choose
                // select-all.
                for (int i = 0; i < countRows; i++)
                {
                    // Any value other than exactly "Y", including "N" or an empty cell, counts as
                    // not selected.
                    if (datatableItem.GetValue("Update", i).ToString() != "Y")
                    {
                        selected = true;
                        break;
                    }
                }

                // Writes the chosen flag to every row; with zero rows this loop and the one above
                // do nothing, and only the matrix reload below runs.
                for (int i = 0; i < countRows; i++)
                {
                    datatableItem.SetValue("Update", i, selected ? "Y" : "N");
                }

                // The loops change only the data table, so the matrix must reload from its data
                // source for the new check marks to appear.
                results.LoadFromDataSourceEx();
            }
            finally
            {
                // Released in reverse order of acquisition, from the rows collection up to the
                // form's item collection.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datarows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datatableItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(results);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(resultsItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
    }
}
