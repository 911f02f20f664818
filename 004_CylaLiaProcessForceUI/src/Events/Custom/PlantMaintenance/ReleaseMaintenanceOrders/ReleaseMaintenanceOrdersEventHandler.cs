/*
 * Handles item events for the DORBEFEN_RelMainOrders form, which lists maintenance orders in the
 * MainOrdMtx matrix filled from the MOrdersDt data table. Filter bounds arrive through
 * choose-from-list picks, combo selections, emptied text boxes and pressed criteria items. Each
 * handler writes the chosen values into the form's user data sources, often blanks ShowEnt, and
 * then calls ReleaseMaintenanceOrdersForm.LoadMaintenanceOrders to refill the list. The select
 * button toggles the Update flag on every row, and the change-status button calls ChangeMOStatuses
 * before reloading. Link arrows in the matrix open forms for the value in the clicked cell. Every
 * handler takes its COM wrappers from the event and releases them in finally blocks, so they are
 * released even when a step throws or returns early.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.ReleaseMaintenanceOrders;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.ReleaseMaintenanceOrders
{
    /// <summary>
    /// The form type given here is the same literal that HandleEvent compares against FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_RelMainOrders")]
    class ReleaseMaintenanceOrdersEventHandler : ApplicationItemEvent
    {
        public ReleaseMaintenanceOrdersEventHandler()
        {
        }

        /// <summary>
        /// Runs after a text box is validated. Once MOFrTbx or MOToTbx is empty, it clears the
        /// matching DocEntry and DocNum user data sources, so the hidden keys do not outlive the
        /// visible text. It only ever clears these values; OnChooseFromListAfter is what fills
        /// them. For example, after an order is picked for the From bound, MOFromDent and
        /// MOFromDnum hold its keys, and erasing MOFrTbx then blanks both. This handler does not
        /// reload the list.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form _formRelMO = itemEvent.CurrentForm;
            Items _itemsRelMO = _formRelMO.Items;
            // The four user data sources fetched below hold the DocEntry and DocNum values that
            // OnChooseFromListAfter writes for these two fields.
            Item _itemMoFr = _itemsRelMO.Item("MOFrTbx");
            EditText _etMoFr = _itemMoFr.Specific as EditText;
            Item _itemMoTo = _itemsRelMO.Item("MOToTbx");
            EditText _etMoTo = _itemMoTo.Specific as EditText;

            DataSource _datasourcesRelMO = _formRelMO.DataSources;
            UserDataSources _udsRelMO = _datasourcesRelMO.UserDataSources;
            UserDataSource _udsMoFDocEnt = _udsRelMO.Item("MOFromDent");
            UserDataSource _udsMoTDocEnt = _udsRelMO.Item("MOToDent");
            UserDataSource _udsMoFDocNum = _udsRelMO.Item("MOFromDnum");
            UserDataSource _udsMoTDocNum= _udsRelMO.Item("MOToDnum");
            string _sMoEtFr, _sMoEtTo;

            try
            {
                _sMoEtFr = _etMoFr.Value;
                _sMoEtTo = _etMoTo.Value;

                // Text that is only whitespace counts as empty, so a field holding just spaces
                // also clears its keys. The From and To checks are independent, so clearing one
                // bound leaves the other untouched.
                if (string.IsNullOrWhiteSpace(_sMoEtFr))
                {
                    _udsMoFDocEnt.ValueEx = "";
                    _udsMoFDocNum.ValueEx = "";
                }

                if (string.IsNullOrWhiteSpace(_sMoEtTo))
                {
                    _udsMoTDocEnt.ValueEx = "";
                    _udsMoTDocNum.ValueEx = "";
                }
            }
            finally
            {
                // COM wrappers are released in the reverse order of acquisition, child objects
                // before the collections that produced them. The form itself is released last.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_udsMoTDocNum);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_udsMoFDocNum);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_udsMoTDocEnt);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_udsMoFDocEnt);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_udsRelMO);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_datasourcesRelMO);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_etMoTo);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_itemMoTo);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_etMoFr);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_itemMoFr);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_itemsRelMO);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_formRelMO);
            }
        }

        /// <summary>
        /// Runs after a choose-from-list closes. It takes the first selected row, writes it into
        /// the user data sources that belong to the list that raised the event, blanks ShowEnt, and
        /// reloads the order list, all while the form is frozen. The two MO lists store both
        /// DocEntry and DocNum. The two PM schedule lists store only Code.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form _formRelMO = itemEvent.CurrentForm;
            ChooseFromListEvent _cflEvent = itemEvent.CFL_Event;
            SAPbouiCOM.DataTable _cflDataTable = _cflEvent.SelectedObjects;

            try
            {
                // Nothing is applied in find mode or when no selection table came back. The outer
                // finally still releases the table, the event and the form.
                if (_formRelMO.Mode != BoFormMode.fm_FIND_MODE && _cflDataTable != null)
                {
                    SAPbouiCOM.DataRows _dataRows = _cflDataTable.Rows;
                    try
                    {
                        // If the selection has no rows, the form is not frozen and the list is not
                        // reloaded.
                        if (_dataRows.Count>0)
                        {

                            try
                            {
                                // Freezing stops redraw while several data sources change and the
                                // list reloads. The finally below unfreezes the form even after an
                                // early return or an exception.
                                _formRelMO.Freeze(true);

                                // The UID of the list, not the UID of the item, decides which
                                // bound gets filled.
                                string _sCFLUID = _cflEvent.ChooseFromListUID;
                                switch (_sCFLUID)
                                {
                                    #region MO FROM
                                    // Only row 0 of the selection is read, so if several objects
                                    // are returned, only the first one becomes the bound.
                                    case "CFL_MOsFrom":

                                        string _sDocEntFrom = _cflDataTable.GetValue("DocEntry", 0).ToString();

                                        // An empty DocEntry returns straight out of the method.
                                        // The finally blocks still unfreeze the form and release
                                        // the wrappers, but no data source changes and
                                        // LoadMaintenanceOrders is skipped.
                                        if (string.IsNullOrEmpty(_sDocEntFrom))
                                        {
                                            return;
                                        }
                                        // DocNum is read only after the DocEntry check passes.
                                        // Both values are kept, the key in MOFromDent and the
                                        // number in MOFromDnum.
                                        string _sDocNumFr = _cflDataTable.GetValue("DocNum", 0).ToString();

                                        DataSource _datasourcesRelMOFr = _formRelMO.DataSources;
                                        UserDataSources _udsRelMOFr = _datasourcesRelMOFr.UserDataSources;
                                        UserDataSource _udsMOFromDent = _udsRelMOFr.Item("MOFromDent");
                                        UserDataSource _udsMOFromDnum = _udsRelMOFr.Item("MOFromDnum");
                                        UserDataSource _iShwEntFr = _udsRelMOFr.Item("ShowEnt");

                                        try
                                        {
                                            _udsMOFromDent.ValueEx = _sDocEntFrom;
                                            _udsMOFromDnum.ValueEx = _sDocNumFr;
                                            // ShowEnt is blanked whenever a bound changes, the
                                            // same way the combo handlers below blank it.
                                            _iShwEntFr.ValueEx = "";
                                        }
                                        finally
                                        {
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_iShwEntFr);
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_udsMOFromDnum);
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_udsMOFromDent);
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_udsRelMOFr);
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_datasourcesRelMOFr);
                                        }

                                        break;
                                    #endregion

                                    #region MO TO
                                    // Works like the From case but writes to MOToDent and
                                    // MOToDnum.
                                    case "CFL_MOsTo":

                                        string _sDocEntTo = _cflDataTable.GetValue("DocEntry", 0).ToString();

                                        if (string.IsNullOrEmpty(_sDocEntTo))
                                        {
                                            return;
                                        }
                                        string _sDocNumTo = _cflDataTable.GetValue("DocNum", 0).ToString();

                                        DataSource _datasourcesRelMOTo = _formRelMO.DataSources;
                                        UserDataSources _udsRelMOTo = _datasourcesRelMOTo.UserDataSources;
                                        UserDataSource _udsMOToDent = _udsRelMOTo.Item("MOToDent");
                                        UserDataSource _udsMOToDnum = _udsRelMOTo.Item("MOToDnum");
                                        UserDataSource _iShwEntTo = _udsRelMOTo.Item("ShowEnt");

                                        try
                                        {
                                            _udsMOToDent.ValueEx = _sDocEntTo;
                                            _udsMOToDnum.ValueEx = _sDocNumTo;
                                            _iShwEntTo.ValueEx = "";
                                        }
                                        finally
                                        {
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_iShwEntTo);
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_udsMOToDnum);
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_udsMOToDent);
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_udsRelMOTo);
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_datasourcesRelMOTo);
                                        }
                                        break;
                                    #endregion

                                    #region PM SCH FROM
                                    // These rows are keyed by Code alone, so only one user data
                                    // source, PMSchFrom, gets a value. No number is stored
                                    // alongside it.
                                    case "CFL_PMSchFrom":

                                        string _sPMSchCodeFr = _cflDataTable.GetValue("Code", 0).ToString();
                                        if (string.IsNullOrEmpty(_sPMSchCodeFr))
                                        {
                                            return;
                                        }

                                        DataSource _datasourcesRelPMSchFr = _formRelMO.DataSources;
                                        UserDataSources _udsRelPMSchFr = _datasourcesRelPMSchFr.UserDataSources;
                                        UserDataSource _udsPMSchFr = _udsRelPMSchFr.Item("PMSchFrom");
                                        UserDataSource _iShwEntFrPM = _udsRelPMSchFr.Item("ShowEnt");

                                        try
                                        {
                                            _udsPMSchFr.ValueEx = _sPMSchCodeFr;
                                            _iShwEntFrPM.ValueEx = "";
                                        }
                                        finally
                                        {
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_iShwEntFrPM);
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_udsPMSchFr);
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_udsRelPMSchFr);
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_datasourcesRelPMSchFr);
                                        }

                                        break;
                                    #endregion

                                    #region PM SCH TO
                                    // Works like the From schedule case but writes to PMSchTo.
                                    case "CFL_PMSchTo":

                                        string _sPMSchCodeTo = _cflDataTable.GetValue("Code", 0).ToString();
                                        if (string.IsNullOrEmpty(_sPMSchCodeTo))
                                        {
                                            return;
                                        }

                                        DataSource _datasourcesRelPMSchTo = _formRelMO.DataSources;
                                        UserDataSources _udsRelPMSchTo = _datasourcesRelPMSchTo.UserDataSources;
                                        UserDataSource _udsPMSchTo = _udsRelPMSchTo.Item("PMSchTo");
                                        UserDataSource _iShwEntToPM = _udsRelPMSchTo.Item("ShowEnt");

                                        try
                                        {
                                            _udsPMSchTo.ValueEx = _sPMSchCodeTo;
                                            _iShwEntToPM.ValueEx = "";
                                        }
                                        finally
                                        {
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_iShwEntToPM);
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_udsPMSchTo);
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_udsRelPMSchTo);
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_datasourcesRelPMSchTo);
                                        }

                                        break;
                                        #endregion
                                }
                                // This line is reached for any list UID, including one that no
                                // case above matches. So the list reloads after every non-empty
                                // selection unless a case returned early.
                                ReleaseMaintenanceOrdersForm.LoadMaintenanceOrders(_formRelMO);

                            }
                            finally
                            {
                                _formRelMO.Freeze(false);
                            }
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataRows);
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_cflDataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_cflEvent);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_formRelMO);
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form _formRelMO = itemEvent.CurrentForm;
            try
            {
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_formRelMO);
            }
        }

        /// <summary>
        /// Runs after an item is pressed, and the base handler runs first. SelectBtn toggles the
        /// row flags, ChgStBtn changes statuses and reloads, and the listed criteria items reload
        /// the list directly. Any other item UID gets nothing beyond the base call.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnItemPressedAfter(FormUID, ref itemEvent);
            Form _formRelMO = itemEvent.CurrentForm;

            try
            {
            switch (itemEvent.ItemUID)
            {
                #region SelectBtn
                case "SelectBtn":

                    try
                    {
                        _formRelMO.Freeze(true);
                        // SelectDeselectResults rewrites the Update column and reloads the matrix.
                        // Freezing hides the changes while they happen.
                        SelectDeselectResults(_formRelMO);
                    }
                    finally
                    {
                        _formRelMO.Freeze(false);
                    }

                    break;
                #endregion

                #region ChgStBtn
                case "ChgStBtn":

                    try
                    {
                        _formRelMO.Freeze(true);
                        // ChangeMOStatuses must run before LoadMaintenanceOrders so that the
                        // reload sees the result of the change. In the other order the list would
                        // show rows as they were before.
                        ReleaseMaintenanceOrdersForm.ChangeMOStatuses(_formRelMO);
                        ReleaseMaintenanceOrdersForm.LoadMaintenanceOrders(_formRelMO);
                    }
                    finally
                    {
                        _formRelMO.Freeze(false);
                    }

                    break;
                #endregion

                #region MO criteria changed
                // These items reload the list without freezing the form, unlike the two buttons
                // above.
                case "CrDtFrTbx":
                case "CrDtToTbx":
                case "SStrtFrTbx":
                case "SStrtToTbx":
                case "ShwEntCbx":
                    ReleaseMaintenanceOrdersForm.LoadMaintenanceOrders(_formRelMO);
                    break;
                    #endregion
            }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_formRelMO);
            }
        }

        /// <summary>
        /// Runs before a link arrow in the MainOrdMtx matrix takes its default action. Each column
        /// case reads the cell's value from the MOrdersDt data table. When the value is not blank,
        /// it opens the related form itself and calls SetBubbleEvent(false). A blank value leaves
        /// bubbling on, so the default link handling goes ahead. Clicks on other items or other
        /// columns are ignored, and the form wrapper is still released.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form _formRelMO = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "MainOrdMtx")
                {
                    switch (itemEvent.ColUID)
                    {
                        #region MO Doc Num
                        case "MoDocNum":
                            // The link sits on the DocNum column, but the form is opened with the
                            // DocEntry taken from the MoDocEntry column of the same row.
                            string _sDocEntCol = "MoDocEntry";
                            // Matrix rows are numbered from 1 and data table rows from 0, so a
                            // link in matrix row 3 reads data table row 2. This relies on the
                            // matrix listing the data table rows in the same order.
                            int _iDocEntRow = itemEvent.Row - 1;

                            DataSource _dsForm = _formRelMO.DataSources;
                            SAPbouiCOM.DataTables _dataTablesForm = _dsForm.DataTables;
                            SAPbouiCOM.DataTable _dtOrderList = _dataTablesForm.Item("MOrdersDt");

                            try
                            {
                                string _sDocEntry = _dtOrderList.GetValue(_sDocEntCol, _iDocEntRow).ToString();
                                if (!string.IsNullOrWhiteSpace(_sDocEntry))
                                {
                                    CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", _sDocEntry, CylaLia.ProcessForce.API.Core.ObjectTypes.AssetMaintenanceOrder);
                                    // Turning bubbling off stops the matrix's default link action,
                                    // so it does not also run.
                                    SetBubbleEvent(false);
                                }
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dtOrderList);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataTablesForm);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dsForm);
                            }

                            break;
                        #endregion

                        #region MO Src Doc Num
                        // Does the same lookup as MoDocNum but reads the SrcMoDocEn column. The
                        // form ID and object type passed to OpenDocumentForm are the same as for
                        // MoDocNum.
                        case "SrcMoDocNm":
                            string _sDocEntCol2 = "SrcMoDocEn";
                            int _iDocEntRow2 = itemEvent.Row - 1;

                            DataSource _dsForm2 = _formRelMO.DataSources;
                            SAPbouiCOM.DataTables _dataTablesForm2 = _dsForm2.DataTables;
                            SAPbouiCOM.DataTable _dtOrderList2 = _dataTablesForm2.Item("MOrdersDt");

                            try
                            {
                                string _sDocEntry2 = _dtOrderList2.GetValue(_sDocEntCol2, _iDocEntRow2).ToString();
                                if (!string.IsNullOrWhiteSpace(_sDocEntry2))
                                {
                                    CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", _sDocEntry2, CylaLia.ProcessForce.API.Core.ObjectTypes.AssetMaintenanceOrder);
                                    SetBubbleEvent(false);
                                }
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dtOrderList2);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataTablesForm2);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dsForm2);
                            }

                            break;
                            #endregion

                        #region MI Code
                        // The MICode cell value itself is passed as the key to OpenMasterDataForm,
                        // unlike the two document cases above, which pass a DocEntry.
                        case "MICode":
                            string _sMiCodeCol = "MICode";
                            int _iMiCodeRow = itemEvent.Row - 1;

                            DataSource _dsFormMiCode = _formRelMO.DataSources;
                            SAPbouiCOM.DataTables _dataTablesFormMiCode = _dsFormMiCode.DataTables;
                            SAPbouiCOM.DataTable _dtOrderListMiCode = _dataTablesFormMiCode.Item("MOrdersDt");

                            try
                            {
                                string _sMiCode = _dtOrderListMiCode.GetValue(_sMiCodeCol, _iMiCodeRow).ToString();
                                if (!string.IsNullOrWhiteSpace(_sMiCode))
                                {
                                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", _sMiCode, CylaLia.ProcessForce.API.Core.ObjectTypes.AssetMaintenanceItem);
                                    SetBubbleEvent(false);
                                }
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dtOrderListMiCode);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataTablesFormMiCode);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dsFormMiCode);
                            }

                            break;
                            #endregion

                        #region MO Template
                        // Opens the DORBEFEN_MainOrdTemp master data form, keyed by the MoTemplate
                        // cell value.
                        case "MoTemplate":
                            string _sMoTemplate = "MoTemplate";
                            int _iMoTemplateRow = itemEvent.Row - 1;

                            DataSource _dsFormMiTemp = _formRelMO.DataSources;
                            SAPbouiCOM.DataTables _dataTablesFormMiTemp = _dsFormMiTemp.DataTables;
                            SAPbouiCOM.DataTable _dtOrderListMiTemp = _dataTablesFormMiTemp.Item("MOrdersDt");

                            try
                            {
                                string _sMiCodeTempl = _dtOrderListMiTemp.GetValue(_sMoTemplate, _iMoTemplateRow).ToString();
                                if (!string.IsNullOrWhiteSpace(_sMiCodeTempl))
                                {
                                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", _sMiCodeTempl, CylaLia.ProcessForce.API.Core.ObjectTypes.AssetMaintenanceOrderTemplate);
                                    SetBubbleEvent(false);
                                }
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dtOrderListMiTemp);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataTablesFormMiTemp);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dsFormMiTemp);
                            }

                            break;
                        #endregion

                        #region MO, MI Class
                        case "MoClass":
                        case "MiClass":
                        case "SchClass":

                            // Only MoClass maps to its own column; MiClass and SchClass both read
                            // the MiClass column. The value only decides whether the
                            // DORBEFEN_Class form opens, because no code is passed to Dispatch or
                            // LoadForm.
                            string _sMoMiClassCol = itemEvent.ColUID == "MoClass" ? "MoClass" : "MiClass";
                            int _iMoMiClassRow = itemEvent.Row - 1;

                            DataSource _dsFormMOMIClass = _formRelMO.DataSources;
                            SAPbouiCOM.DataTables _dataTablesFormMOMIClass = _dsFormMOMIClass.DataTables;
                            SAPbouiCOM.DataTable _dtOrderListMOMIClass = _dataTablesFormMOMIClass.Item("MOrdersDt");

                            try
                            {
                                string _sMOMIClassCode = _dtOrderListMOMIClass.GetValue(_sMoMiClassCol, _iMoMiClassRow).ToString();
                                if (!string.IsNullOrWhiteSpace(_sMOMIClassCode))
                                {
                                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                                    SetBubbleEvent(false);
                                }
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dtOrderListMOMIClass);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataTablesFormMOMIClass);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dsFormMOMIClass);
                            }

                            break;
                        #endregion

                        #region MO, MI Category
                        case "MoCategory":
                        case "MiCategory":

                            // Follows the class pattern: the cell value decides whether the form
                            // opens, and nothing from the cell is passed to the DORBEFEN_Category
                            // form.
                            string _sMoMiCatCol = itemEvent.ColUID == "MoCategory" ? "MoCategory" : "MiCategory";
                            int _iMoMiCatRow = itemEvent.Row - 1;

                            DataSource _dsFormMOMICat = _formRelMO.DataSources;
                            SAPbouiCOM.DataTables _dataTablesFormMOMICat = _dsFormMOMICat.DataTables;
                            SAPbouiCOM.DataTable _dtOrderListMOMICat = _dataTablesFormMOMICat.Item("MOrdersDt");

                            try
                            {
                                string _sMOMICatName = _dtOrderListMOMICat.GetValue(_sMoMiCatCol, _iMoMiCatRow).ToString();
                                if (!string.IsNullOrWhiteSpace(_sMOMICatName))
                                {
                                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm();
                                    SetBubbleEvent(false);
                                }
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dtOrderListMOMICat);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataTablesFormMOMICat);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dsFormMOMICat);
                            }

                            break;
                        #endregion

                        #region Maintenance Schedule
                        // Opens the DORBEFEN_OPMS master data form, keyed by the SchCode cell
                        // value.
                        case "SchCode":
                            string _sPMSchdCol = "SchCode";
                            int _iPMSchdRow = itemEvent.Row - 1;

                            DataSource _dsFormPMSchd = _formRelMO.DataSources;
                            SAPbouiCOM.DataTables _dataTablesPMSchd = _dsFormPMSchd.DataTables;
                            SAPbouiCOM.DataTable _dtOrderListPMSchd = _dataTablesPMSchd.Item("MOrdersDt");

                            try
                            {
                                string _sPMSchdCode = _dtOrderListPMSchd.GetValue(_sPMSchdCol, _iPMSchdRow).ToString();
                                if (!string.IsNullOrWhiteSpace(_sPMSchdCode))
                                {
                                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_OPMS", _sPMSchdCode, CylaLia.ProcessForce.API.Core.ObjectTypes.AssetMaintenanceOccasion);
                                    SetBubbleEvent(false);
                                }
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dtOrderListPMSchd);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataTablesPMSchd);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dsFormPMSchd);
                            }
                            break;
                            #endregion
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_formRelMO);
            }
        }

        /// <summary>
        /// Runs after a combo box selection. The outer switch lets through only the listed combos,
        /// and the inner switch decides what else to refresh. Every path blanks ShowEnt and ends
        /// with LoadMaintenanceOrders. MoClassCbx, MiClassCbx and MiCategCbx first rebuild other
        /// combo boxes through ReleaseMaintenanceOrdersForm before the reload.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form _formRelMO = itemEvent.CurrentForm;

            try
            {
                switch (itemEvent.ItemUID)
                {
                    #region Show Entries
                    case "MoClassCbx":
                    case "MiClassCbx":
                    case "MiCategCbx":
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
                    case "PMClassCbx":

                        // C# matches switch cases by value, not by order, so PMClassCbx below
                        // default is still reached for its own UID. Default catches the remaining
                        // combos from the outer list.
                        switch (itemEvent.ItemUID)
                        {
                            case "MoClassCbx":
                                try
                                {
                                    _formRelMO.Freeze(true);
                                    DataSource _datasources = _formRelMO.DataSources;
                                    UserDataSources _userDSs = _datasources.UserDataSources;
                                    UserDataSource _showEnt = _userDSs.Item("ShowEnt");

                                    try
                                    {
                                        _showEnt.ValueEx = "";
                                        // The MO category combo is rebuilt after the class changes
                                        // and before the list reloads.
                                        ReleaseMaintenanceOrdersForm.SetMOCategoriesComboBox(_formRelMO);
                                    }
                                    finally
                                    {
                                        // The form is unfrozen here, before LoadMaintenanceOrders
                                        // is called, so the reload itself runs on an unfrozen
                                        // form.
                                        _formRelMO.Freeze(false);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_showEnt);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_userDSs);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_datasources);
                                    }

                                    ReleaseMaintenanceOrdersForm.LoadMaintenanceOrders(_formRelMO);
                                }
                                finally
                                {
                                }

                                break;
                            case "MiClassCbx":

                                try
                                {
                                    _formRelMO.Freeze(true);
                                    DataSource _datasources = _formRelMO.DataSources;
                                    UserDataSources _userDSs = _datasources.UserDataSources;
                                    UserDataSource _showEnt = _userDSs.Item("ShowEnt");

                                    try
                                    {
                                        _showEnt.ValueEx = "";
                                        // SetMICategoriesComboBox runs before SetMIComboBoxes, so
                                        // the second call finds the rebuilt categories in place. A
                                        // change in MiCategCbx below repeats only the second call.
                                        ReleaseMaintenanceOrdersForm.SetMICategoriesComboBox(_formRelMO);
                                        ReleaseMaintenanceOrdersForm.SetMIComboBoxes(_formRelMO);
                                    }
                                    finally
                                    {
                                        _formRelMO.Freeze(false);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_showEnt);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_userDSs);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_datasources);
                                    }

                                    ReleaseMaintenanceOrdersForm.LoadMaintenanceOrders(_formRelMO);
                                }
                                finally
                                {
                                }
                                break;
                            case "MiCategCbx":
                                try
                                {
                                    _formRelMO.Freeze(true);
                                    DataSource _datasources = _formRelMO.DataSources;
                                    UserDataSources _userDSs = _datasources.UserDataSources;
                                    UserDataSource _showEnt = _userDSs.Item("ShowEnt");

                                    try
                                    {
                                        _showEnt.ValueEx = "";
                                        ReleaseMaintenanceOrdersForm.SetMIComboBoxes(_formRelMO);
                                    }
                                    finally
                                    {
                                        _formRelMO.Freeze(false);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_showEnt);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_userDSs);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_datasources);
                                    }

                                    ReleaseMaintenanceOrdersForm.LoadMaintenanceOrders(_formRelMO);

                                }
                                finally
                                {
                                }

                                break;

                            // Covers MOTpFrCbx, MOTpToCbx, MOStFrCbx, MOStToCbx, MiCodFrCbx,
                            // MiCodToCbx, AsgToFrCbx, AsgToToCbx, CrByFrCbx, CrByToCbx and
                            // MoCategCbx. These only blank ShowEnt and reload, without freezing
                            // the form.
                            default:

                                try
                                {
                                    DataSource _datasources = _formRelMO.DataSources;
                                    UserDataSources _userDSs = _datasources.UserDataSources;
                                    UserDataSource _showEnt = _userDSs.Item("ShowEnt");

                                    try
                                    {
                                        _showEnt.ValueEx = "";
                                    }
                                    finally
                                    {
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_showEnt);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_userDSs);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_datasources);
                                    }

                                    ReleaseMaintenanceOrdersForm.LoadMaintenanceOrders(_formRelMO);
                                }
                                finally
                                {
                                }
                                break;
                            // Does the same as default but blanks ShowEnt inside a freeze.
                            case "PMClassCbx":
                                try
                                {
                                    _formRelMO.Freeze(true);
                                    DataSource _datasources = _formRelMO.DataSources;
                                    UserDataSources _userDSs = _datasources.UserDataSources;
                                    UserDataSource _showEnt = _userDSs.Item("ShowEnt");

                                    try
                                    {
                                        _showEnt.ValueEx = "";
                                    }
                                    finally
                                    {
                                        _formRelMO.Freeze(false);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_showEnt);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_userDSs);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_datasources);
                                    }

                                    ReleaseMaintenanceOrdersForm.LoadMaintenanceOrders(_formRelMO);
                                }
                                finally
                                {
                                }
                                break;
                        }
                        break;
                    #endregion
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_formRelMO);
            }
        }

        /// <summary>
        /// Returns true only when the form type equals DORBEFEN_RelMainOrders. The string
        /// comparison is exact and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RelMainOrders";
        }


        /// <summary>
        /// Toggles the Update flag on every row of MOrdersDt as one block. If any row is not "Y",
        /// all rows become "Y"; only when every row is already "Y" do all rows become "N". For rows
        /// Y, N, Y the scan stops at row 1 and all three become Y; for rows Y, Y both become N. An
        /// empty table skips both loops but still reloads the matrix.
        /// </summary>
        internal void SelectDeselectResults(SAPbouiCOM.Form form)
        {
            Items _items = form.Items;
            Item _itemMnFrzGrid = _items.Item("MainOrdMtx");
            SAPbouiCOM.Matrix _matrixCrGrid = _itemMnFrzGrid.Specific as SAPbouiCOM.Matrix;
            DataSource _dataSources = form.DataSources;
            SAPbouiCOM.DataTables _dataTables = _dataSources.DataTables;
            SAPbouiCOM.DataTable _crDataTable = _dataTables.Item("MOrdersDt");
            SAPbouiCOM.DataRows _dataRows = _crDataTable.Rows;
            bool _bIsAnyNoSelected;
            try
            {
                _bIsAnyNoSelected = false;
                int _iRowsCount = _dataRows.Count;

                for (int i = 0; i < _iRowsCount; i++)
                {
                    // Any value other than exactly "Y", empty included, counts as not selected,
                    // and the scan stops at the first such row.
                    if (_crDataTable.GetValue("Update", i).ToString() != "Y")
                    {
                        _bIsAnyNoSelected = true;
                        break;
                    }
                }

                for (int i = 0; i < _iRowsCount; i++)
                {
                    _crDataTable.SetValue("Update", i, _bIsAnyNoSelected ? "Y" : "N");
                }

                // The matrix is refilled from its data source so that the values written with
                // SetValue appear on screen.
                _matrixCrGrid.LoadFromDataSourceEx(true);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_crDataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_matrixCrGrid);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_itemMnFrzGrid);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_items);
            }
        }
    }
}
