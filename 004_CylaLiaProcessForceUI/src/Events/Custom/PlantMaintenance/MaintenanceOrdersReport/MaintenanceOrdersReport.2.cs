/*
 * Handles SAP Business One item events for the maintenance orders report form. When a code is
 * picked from the choose-from-list, it is written into the form's user data sources, the dependent
 * schedule fields are reset, and the report is reloaded. The link button and the links in the
 * report matrix open the related master data or document form for the value they point at. Each
 * handler takes COM objects from the event or the form and releases them in finally blocks,
 * usually in reverse order of acquisition. HandleEvent limits all of this to forms whose type is
 * "DORBEFEN_MOReport".
 */
using System;
using CylaLia.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintenanceOrdersReport;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrdersReport
{
    /// <summary>
    /// The attribute argument is the same form type string that HandleEvent compares against, so
    /// both gates refer to one form type.
    /// </summary>
    [EnableEvent("DORBEFEN_MOReport")]
    class MaintenanceOrdersReport : ApplicationItemEvent
    {
        public MaintenanceOrdersReport()
        {
        }
        /// <summary>
        /// Runs after a choose-from-list selection has been made. Nested try blocks match the order
        /// in which the form, the event's selected objects and their rows are obtained, so each
        /// object is released even if a later step returns early or throws.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
            var selectedObject = chooseFromListEvent.SelectedObjects;

            try
            {
                // In find mode the handler neither writes the selection into the data sources nor
                // reloads the report. The outer finally still releases the objects taken so far.
                if (form.Mode == BoFormMode.fm_FIND_MODE)
                    return;

                // A choose-from-list closed without a choice yields no selected objects, so there
                // is nothing to copy.
                if (selectedObject == null)
                    return;

                var selectedObjectRows = selectedObject.Rows;

                try
                {
                    // This return happens before the form is frozen, so there is nothing to
                    // unfreeze. The finally blocks still release the rows, the selection, the
                    // event and the form.
                    if (selectedObjectRows.Count == 0)
                        return;

                    try
                    {
                        // Freezing stops the form from redrawing while several data sources are
                        // set and the report is rebuilt. The finally at 82 unfreezes it on every
                        // exit from this block, including the early return for an empty code.
                        form.Freeze(true);
                        // Only "CFL_MICodes" changes the data sources. A selection from any other
                        // choose-from-list falls through the switch and still reloads the report
                        // with the current values.
                        switch (chooseFromListEvent.ChooseFromListUID)
                        {
                            case "CFL_MICodes":
                                {
                                    // Only row 0 of the selection is read, so any extra selected
                                    // rows are ignored.
                                    string MiCode = selectedObject.GetValue("Code", 0).ToString();
                                    // When the code is empty, this return skips the report reload
                                    // at 78. The finally at 82 still unfreezes the form.
                                    if (String.IsNullOrEmpty(MiCode))
                                        return;

                                    object MiName = selectedObject.GetValue("U_Description", 0);

                                    DataSource dataSource = form.DataSources;
                                    UserDataSources userDataSources = dataSource.UserDataSources;
                                    UserDataSource MiCodeUds = userDataSources.Item("MiCode");
                                    UserDataSource MiNameUds = userDataSources.Item("MiName");
                                    // These schedule data sources are fetched so they can be
                                    // cleared. A schedule or schedule line chosen earlier would
                                    // otherwise stay in the filter after the code has changed.
                                    UserDataSource PMSchCode = userDataSources.Item("PMSchCode");
                                    UserDataSource PMSchLnCod = userDataSources.Item("PMSchLnCod");
                                    UserDataSource PMSchLnId = userDataSources.Item("PMSchLnId");
                                    try
                                    {
                                        MiCodeUds.ValueEx = MiCode;
                                        MiNameUds.ValueEx = MiName.ToString();
                                        PMSchCode.ValueEx = "";
                                        PMSchLnCod.ValueEx = "";
                                        // The schedule line id is reset to "0" rather than to an
                                        // empty string, unlike the two schedule code fields above
                                        // it.
                                        PMSchLnId.ValueEx = "0";
                                    }
                                    finally
                                    {
                                        // The objects are released in reverse order of
                                        // acquisition: the individual data sources first, then the
                                        // collection, then the DataSource that owns it.
                                        Memory.ReleaseComObject(PMSchLnId, PMSchLnCod, PMSchCode, MiNameUds, MiCodeUds,
                                            userDataSources, dataSource);

                                    }
                                }
                                break;
                        }
                        // Runs while the form is still frozen, after any data source updates, so
                        // the rebuilt report reflects the newly selected code.
                        MaintenanceOrdersReportForm.LoadMaintenanceOrdersReport(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(selectedObjectRows);
                }
            }
            finally
            {
                // The outermost finally releases the selection, the event object and the form on
                // every path, including find mode and an empty selection.
                Memory.ReleaseComObject(selectedObject);
                Memory.ReleaseComObject(chooseFromListEvent);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Handles the press on the "MiCodeLnk" item before the default processing runs. It opens
        /// the master data form for the code currently held in the "MiCode" user data source.
        /// Unlike the matrix link handler, it does not call SetBubbleEvent(false).
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                var itemUID = itemEvent.ItemUID;
                // Presses on any other item fall through the switch, and only the form is
                // released.
                switch (itemUID)
                {
                    case ("MiCodeLnk"):
                        {
                            DataSource dataSource = form.DataSources;
                            UserDataSources userDataSources = dataSource.UserDataSources;
                            UserDataSource MiCodeUds = userDataSources.Item("MiCode");
                            try
                            {
                                // With no code selected there is no record to open, so the press
                                // does nothing here. The data source objects are still released by
                                // the finally.
                                if (String.IsNullOrEmpty(MiCodeUds.ValueEx))
                                    return;
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", MiCodeUds.ValueEx, API.Core.ObjectTypes.pf_MachineDefinition);
                            }
                            finally
                            {
                                // The three data source objects are released in reverse order of
                                // acquisition. The form itself is released by the outer finally.
                                Memory.ReleaseComObject(MiCodeUds, userDataSources, dataSource);
                                
                            }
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
        /// Handles link clicks in the "MOsRepMtx" matrix before the default processing runs. Each
        /// case reads a value from the "MOsRepDt" data table at the clicked row and opens a related
        /// form. The matrix row is 1-based and the data table row is 0-based, so clicking row 3
        /// reads data table row 2.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // Links in any other item or column match no case, and only the form is released.
                switch (itemEvent.ItemUID)
                {

                    case "MOsRepMtx":
                        {
                            switch (itemEvent.ColUID)
                            {
                                case "MODocNum":
                                    {
                                        // The column shows a number, but the key used to open the
                                        // document is taken from the "MODocEntry" column of the
                                        // same row.
                                        var clmnUID = "MODocEntry";
                                        var rowId = itemEvent.Row - 1;
                                        DataSource dataSources = form.DataSources;
                                        DataTables dataTables = dataSources.DataTables;
                                        DataTable dataTable = dataTables.Item("MOsRepDt");
                                        try
                                        {
                                            var moId = dataTable.GetValue(clmnUID, rowId).ToString();
                                            // With no key in the row, the handler returns before
                                            // SetBubbleEvent(false), so the default link handling
                                            // is left in place.
                                            if (String.IsNullOrEmpty(moId))
                                                return;
                                            FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", moId, API.Core.ObjectTypes.pf_ManufacturingOrder);
                                            // Called only after a form has been opened. It cancels
                                            // the matrix's own link handling so that only the form
                                            // opened here appears.
                                            SetBubbleEvent(false);
                                        }
                                        finally
                                        {
                                            Memory.ReleaseComObject(dataTable, dataTables, dataSources);

                                        }
                                    }
                                    break;
                                // Here the clicked column and the data table column share one
                                // name, and the value opens the template master data form.
                                case "TemplateMO":
                                    {
                                        var clmnUID = "TemplateMO";
                                        var rowId = itemEvent.Row - 1;
                                        DataSource dataSources = form.DataSources;
                                        DataTables dataTables = dataSources.DataTables;
                                        DataTable dataTable = dataTables.Item("MOsRepDt");
                                        try
                                        {
                                            var moId = dataTable.GetValue(clmnUID, rowId).ToString();
                                            if (String.IsNullOrEmpty(moId))
                                                return;
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", moId, API.Core.ObjectTypes.pf_ManufacturingOrderTemplate);
                                            SetBubbleEvent(false);
                                        }
                                        finally
                                        {
                                            Memory.ReleaseComObject(dataTable, dataTables, dataSources);

                                        }
                                    }
                                    break;
                                case "SrcMONum":
                                    {
                                        // As with "MODocNum", the displayed number column is
                                        // resolved through a separate entry column, here
                                        // "SrcMOEntry", and the same document form type is opened.
                                        var clmnUID = "SrcMOEntry";
                                        var rowId = itemEvent.Row - 1;
                                        DataSource dataSources = form.DataSources;
                                        DataTables dataTables = dataSources.DataTables;
                                        DataTable dataTable = dataTables.Item("MOsRepDt");
                                        try
                                        {
                                            var moId = dataTable.GetValue(clmnUID, rowId).ToString();
                                            if (String.IsNullOrEmpty(moId))
                                                return;
                                            FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", moId, API.Core.ObjectTypes.pf_ManufacturingOrder);
                                            SetBubbleEvent(false);
                                        }
                                        finally
                                        {
                                            Memory.ReleaseComObject(dataTable, dataTables, dataSources);

                                        }
                                    }
                                    break;
                                case "MICode":
                                    {
                                        var clmnUID = "MICode";
                                        var rowId = itemEvent.Row - 1;
                                        DataSource dataSources = form.DataSources;
                                        DataTables dataTables = dataSources.DataTables;
                                        DataTable dataTable = dataTables.Item("MOsRepDt");
                                        try
                                        {
                                            var MiCode = dataTable.GetValue(clmnUID, rowId).ToString();
                                            // This case and the ones after it use
                                            // IsNullOrWhiteSpace instead of IsNullOrEmpty, so a
                                            // blank value made only of spaces also skips opening
                                            // the form.
                                            if (String.IsNullOrWhiteSpace(MiCode))
                                                return;
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", MiCode, API.Core.ObjectTypes.pf_MachineDefinition);
                                            SetBubbleEvent(false);
                                        }
                                        finally
                                        {
                                            Memory.ReleaseComObject(dataTable, dataTables, dataSources);

                                        }
                                    }
                                    break;
                                case "MIClasCode":
                                case "MOClasCode":
                                    {
                                        // Both column ids share this case, and the ternary reads
                                        // the data table column that has the same name as the
                                        // clicked column.
                                        var clmnUID = itemEvent.ColUID == "MIClasCode" ? "MIClasCode" : "MOClasCode";
                                        var rowId = itemEvent.Row - 1;
                                        DataSource dataSources = form.DataSources;
                                        DataTables dataTables = dataSources.DataTables;
                                        DataTable dataTable = dataTables.Item("MOsRepDt");
                                        try
                                        {
                                            var MiClassCode = dataTable.GetValue(clmnUID, rowId).ToString();
                                            if (String.IsNullOrWhiteSpace(MiClassCode))
                                                return;
                                            // Unlike the other cases, the form is opened through
                                            // FormDispatcher and LoadForm rather than FormOpener,
                                            // and only when the row holds a non-blank value.
                                            var form1 = FormDispatcher.Dispatch("DORBEFEN_Class");
                                            form1.LoadForm();
                                            SetBubbleEvent(false);
                                        }
                                        finally
                                        {
                                            Memory.ReleaseComObject(dataTable, dataTables, dataSources);

                                        }
                                    }
                                    break;
                                case "MICatCode":
                                case "MOCatCode":
                                    {
                                        // Shares one block for the two category columns, selecting
                                        // the data table column named after the clicked column, as
                                        // in the class case above.
                                        var clmnUID = itemEvent.ColUID == "MICatCode" ? "MICatCode" : "MOCatCode";
                                        var rowId = itemEvent.Row - 1;
                                        DataSource dataSources = form.DataSources;
                                        DataTables dataTables = dataSources.DataTables;
                                        DataTable dataTable = dataTables.Item("MOsRepDt");
                                        try
                                        {
                                            var MiCatCode = dataTable.GetValue(clmnUID, rowId).ToString();
                                            if (String.IsNullOrWhiteSpace(MiCatCode))
                                                return;
                                            // Opens the category form the same way as the class
                                            // case, only when the row value is not blank.
                                            var form1 = FormDispatcher.Dispatch("DORBEFEN_Category");
                                            form1.LoadForm();
                                            SetBubbleEvent(false);
                                        }
                                        finally
                                        {
                                            Memory.ReleaseComObject(dataTable, dataTables, dataSources);

                                        }
                                    }
                                    break;
                                case "PMSchEMTyp":
                                    {
                                        var clmnUID = "PMSchEMTyp";
                                        var rowId = itemEvent.Row - 1;
                                        DataSource dataSources = form.DataSources;
                                        DataTables dataTables = dataSources.DataTables;
                                        DataTable dataTable = dataTables.Item("MOsRepDt");
                                        try
                                        {
                                            var PmEmType = dataTable.GetValue(clmnUID, rowId).ToString();
                                            if (String.IsNullOrWhiteSpace(PmEmType))
                                                return;
                                            // Opens the EM type form through the dispatcher, again
                                            // only when the row value is not blank.
                                            var form1 = FormDispatcher.Dispatch("DORBEFEN_EMType");
                                            form1.LoadForm();
                                            SetBubbleEvent(false);
                                        }
                                        finally
                                        {
                                            Memory.ReleaseComObject(dataTable, dataTables, dataSources);

                                        }
                                    }
                                    break;
                                case "PMSchedule":
                                case "PMLineCode":
                                    {
                                        // Both "PMSchedule" and "PMLineCode" read the "PMSchedule"
                                        // column. Clicking the line code therefore opens the
                                        // schedule master data form, not a form for the line.
                                        var clmnUID = "PMSchedule";
                                        var rowId = itemEvent.Row - 1;
                                        DataSource dataSources = form.DataSources;
                                        DataTables dataTables = dataSources.DataTables;
                                        DataTable dataTable = dataTables.Item("MOsRepDt");
                                        try
                                        {
                                            var PmCode = dataTable.GetValue(clmnUID, rowId).ToString();
                                            if (String.IsNullOrWhiteSpace(PmCode))
                                                return;
                                            FormOpener.OpenMasterDataForm("DORBEFEN_OPMS", PmCode, API.Core.ObjectTypes.pf_PMSchedule);
                                            SetBubbleEvent(false);
                                        }
                                        finally
                                        {
                                            Memory.ReleaseComObject(dataTable, dataTables, dataSources);

                                        }
                                    }
                                    break;

                            }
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
        /// Returns true only for the "DORBEFEN_MOReport" form type. The handlers above are meant to
        /// act only on that form.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_MOReport";
        }
    }
}
