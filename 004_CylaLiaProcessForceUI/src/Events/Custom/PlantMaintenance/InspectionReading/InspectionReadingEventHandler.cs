/*
 * Handles SAP Business One UI events for the inspection reading form (form type DORBEFEN_InspRead)
 * and keeps the form in step with an IInspectionReading document object. Most handlers follow one
 * cycle: create a fresh document through UdoFactoryClass, read the form into it with LoadFromForm,
 * change fields or run a document rule, write it back with LoadToForm, and refresh control state
 * with UISetFormControls. Choose-from-list handlers narrow a list before it opens and copy the
 * first selected row after a choice. Aspect points go through a separate data selector form, and
 * the DataSelectorType field carries the list id from OnChooseFromListBefore to
 * OnDataSelectionAfter. COM objects taken from the form are released in finally blocks, and
 * freezes are paired so the form redraws once per change.
 */
#region

using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.InspectionReading;
using InspectionReadingDocument = CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading;

#endregion
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    /// <summary>
    /// Event handler bound to the DORBEFEN_InspRead form type; HandleEvent applies the same form
    /// type check to each item event.
    /// </summary>
    [EnableEvent("DORBEFEN_InspRead")]
    class InspectionReadingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Fills ItemsToValidate, which OnValidateAfter checks before it reacts to a changed item.
        /// Only ValueTbx and AspPntTbx have a case there, so changes to SeriesCmb and MiCodeTbx
        /// pass the check but do nothing further.
        /// </summary>
        public InspectionReadingEventHandler()
        {
            // The constructor argument is only the starting capacity, so the list still grows to
            // hold all four ids.
            ItemsToValidate = new List<string>(1);
            ItemsToValidate.Add("SeriesCmb");
            ItemsToValidate.Add("MiCodeTbx");
            ItemsToValidate.Add("ValueTbx");
            ItemsToValidate.Add("AspPntTbx");
        }

        #region IEventHandler Members
        #region Choose From List
        /// <summary>
        /// Runs before a choose-from-list opens and can cancel it with SetBubbleEvent(false). The
        /// document is read from the form first because the allowed rows depend on the MI code and
        /// checkpoint type already entered.
        /// </summary>
        [Log]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.IChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            SAPbouiCOM.ChooseFromListCollection cfls = form.ChooseFromLists;
            try
            {
                // Built from the current form state only to read its fields here; nothing is
                // written back to the form in this handler.
                IInspectionReading document = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading) as IInspectionReading;
                document.LoadFromForm(form);

                switch (cflEvent.ChooseFromListUID)
                {
                    // The MI code list is restricted to codes returned by GetMiCodesNotInterhited.
                    // An empty result cancels the list with a message, because conditions built
                    // from zero codes would not narrow the list.
                    case "CFLMICodes":
                        // Stored for OnDataSelectionAfter, which only acts on the CFL_AspectPoints
                        // value, so for this list the stored value has no effect there.
                        DataSelectorType = cflEvent.ChooseFromListUID;
                        SAPbouiCOM.ChooseFromList MiCodescfl = cfls.Item(cflEvent.ChooseFromListUID);
                        List<string> miCodes = PlantMaintenanceTools.GetData(InspectionReadingResources.GetMiCodesNotInterhited, true);
                        if(miCodes.Count == 0)
                        {
                            SetBubbleEvent(false);
                            StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoMiCodesAvailable");
                            Memory.ReleaseComObject(MiCodescfl);
                            break;
                        }
                        MiCodescfl.SetConditions(PlantMaintenanceTools.GetConditions(miCodes, "Code"));
                        Memory.ReleaseComObject(MiCodescfl);
                        break;

                    // Maintenance orders are filtered by the chosen MI code, so an MI code has to
                    // be entered first. The list is cancelled when no order is returned for that
                    // code.
                    case "CFLMainOrders":
                        SAPbouiCOM.ChooseFromList MainOrderscfl = cfls.Item(cflEvent.ChooseFromListUID);
                        try
                        {
                            if (string.IsNullOrEmpty(document.U_MICode))
                            {
                                SetBubbleEvent(false);
                                StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
                                // Leaving with break inside the try still runs the finally, so the
                                // list object is released on every path.
                                break;
                            }
                            List<string> maintenanceOrders = PlantMaintenanceTools.GetData(InspectionReadingResources.GetMaintenanceOrders, document.U_MICode, true);

                            if (maintenanceOrders.Count == 0)
                            {
                                SetBubbleEvent(false);
                                StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoMaintenanceOrdersInReleaseStatus", document.U_MICode);
                                break;
                            }
                            MainOrderscfl.SetConditions(PlantMaintenanceTools.GetConditions(maintenanceOrders, "DocEntry"));
                        }
                        finally
                        {
                            Memory.ReleaseComObject(MainOrderscfl);
                        }
                        break;
                    // Aspect points use the DataSelector form in place of the standard list. The
                    // MI code must be set and the checkpoint type must allow aspect points;
                    // otherwise the list is cancelled with a message.
                    case "CFL_AspectPoints":
                        if (string.IsNullOrEmpty(document.U_MICode))
                        {
                            SetBubbleEvent(false);
                            StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
                            break;
                        }

                        if (!InspectionReadingDocument.UsesAspectPoint(document.U_CheckpointType))
                        {
                            SetBubbleEvent(false);
                            StatusBarTools.DisplayMessage("DORBEFEN_InspectionReading_AspectPointNotAllowedForCheckpointType");
                            break;
                        }
                        DataSelectorType = cflEvent.ChooseFromListUID;
                        try
                        {
                            DataSelectorForm.FormUid = FormUID;
                            // Single quotes in the MI code are doubled before it is put into the
                            // query text, so a code such as A'1 becomes A''1 and stays inside the
                            // SQL string literal.
                            DataSelectorForm.DataTable = string.Format(MaintainableItem.MaintainableItemQueries.GetCurrentMIAspectPoints, document.U_MICode.Replace("'", "''"));
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelectorTitle");
                            DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_CodeColumn"), Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_DescriptionColumn"), Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_UomColumn") };
                            DataSelectorForm.GridVisibles = new bool[] { true, true };
                            FormDispatcher.Dispatch("DataSelector").LoadForm();
                        }
                        finally
                        {
                            // Set in finally so the standard choose-from-list stays suppressed
                            // even when building or loading the selector form throws.
                            SetBubbleEvent(false);
                        }
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(cfls);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Copies the first selected row of a choose-from-list into the document and writes it back
        /// to the form. Nothing is done in find mode or when no row was selected, so a search is
        /// never turned into an edit.
        /// </summary>
        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.IChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            SAPbouiCOM.DataTable dataTable = cflEvent.SelectedObjects;
            try
            {
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE || dataTable == null)
                {
                    return;
                }
                SAPbouiCOM.DataRows rows = dataTable.Rows;
                try
                {
                    // An empty selection returns here, and the nested finally blocks still release
                    // rows, dataTable, cflEvent and form.
                    if (rows.Count == 0)
                    {
                        return;
                    }
                    try
                    {
                        // The freeze covers every LoadToForm and mode change below and is released
                        // in the finally, also when a case throws.
                        form.Freeze(true);
                        IInspectionReading document = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading) as IInspectionReading;
                        document.LoadFromForm(form);
                        switch (cflEvent.ChooseFromListUID)
                        {
                            // A new MI code clears the aspect point and its unit of measure and
                            // sets the status back to Required. Aspect points are looked up per MI
                            // code, so an old aspect point may not belong to the new one.
                            case "CFLMICodes":
                                string miCode = dataTable.GetValue("Code", 0).ToString();
                                if (string.IsNullOrEmpty(miCode))
                                {
                                    break;
                                }
                                document.U_MICode = miCode;
                                document.U_AspectPointId = "";
                                document.U_UoM = "";
                                document.U_Status = API.Documents.PlantMaintenance.Common.InspectionReadingStatus.Required;
                                document.LoadToForm(form);
                                // Moving an OK-mode form to update mode lets the user save the
                                // change; forms in add mode keep their mode.
                                if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                {
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            case "CFLMainOrders":
                                string mainOrder = dataTable.GetValue("DocEntry", 0).ToString();

                                if (string.IsNullOrEmpty(mainOrder))
                                {
                                    break;
                                }
                                document.U_MaintenanceOrder = mainOrder;
                                document.LoadToForm(form);
                                if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                {
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            // Choosing a template maintenance order also sets U_Critical to "NO"
                            // before both values are written to the form.
                            case "CFLTempMainOrders":
                                string templateMainOrder = dataTable.GetValue("Code", 0).ToString();
                                if (string.IsNullOrEmpty(templateMainOrder))
                                {
                                    break;
                                }
                                document.U_Critical = "NO";
                                document.U_TemplateMainOrder = templateMainOrder;
                                document.LoadToForm(form);
                                if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                {
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            // The MESIP code case also calls UISetFormControls, so controls that
                            // depend on the new code are updated at once.
                            case "CFL_MESIPCodes":
                                string mesIPCode = dataTable.GetValue("Code", 0).ToString();
                                if (string.IsNullOrEmpty(mesIPCode))
                                {
                                    break;
                                }
                                document.U_MESIPCode = mesIPCode;
                                document.LoadToForm(form);
                                InspectionReadingDocument.UISetFormControls(form, document);
                                if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                {
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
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
                    Memory.ReleaseComObject(rows);
                }
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Receives the rows chosen in the DataSelector form opened by the CFL_AspectPoints case of
        /// OnChooseFromListBefore. The check on the holder's form id and form type keeps selections
        /// meant for other forms out of this handler.
        /// </summary>
        [Log]
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid)
                && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_InspRead")
            {
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);
                    // Only the first row (lowest key) is read, and nothing happens when no row or
                    // an empty row comes back.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        IInspectionReading document = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading) as IInspectionReading;
                        document.LoadFromForm(form);

                        switch (DataSelectorType)
                        {
                            case "CFL_AspectPoints":
                                // The cast expects a string value; any exception here is caught
                                // below and passed to ExceptionHandler.RegisterError.
                                document.U_AspectPointId = (string)data[data.Keys[0]]["U_AspectPointId"];
                                document.U_UoM = (string)data[data.Keys[0]]["U_Uom"];
                                document.LoadToForm(form);
                                InspectionReadingDocument.UISetFormControls(form, document);
                                if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                {
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The selector form and holder are disposed whatever the result, so the next
                    // aspect point lookup starts with a fresh selector.
                    form.Freeze(false);
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                    Memory.ReleaseComObject(form);
                }
            }
        }
        #endregion

        /// <summary>
        /// Handles link buttons before the click goes ahead. Each link reads the document from the
        /// form and opens the related master data or document form only when the linked field is
        /// filled, so an empty link does nothing.
        /// </summary>
        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // Tab clicks freeze the form here; OnItemPressedAfter unfreezes it in its finally,
                // so these two handlers must stay paired.
                if (IsFolder(itemEvent.ItemUID))
                {
                    form.Freeze(true);
                }
                switch (itemEvent.ItemUID)
                {
                    case "MiCodeLnk":
                        IInspectionReading document = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading) as IInspectionReading;
                        document.LoadFromForm(form);
                        if (string.IsNullOrEmpty(document.U_MICode))
                        {
                            break;
                        }
                        FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", document.U_MICode, API.Core.ObjectTypes.DORBEFEN_MainItem, false);
                        break;

                    case "MainOrdLnk":
                        IInspectionReading document1 = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading) as IInspectionReading;
                        document1.LoadFromForm(form);
                        if (string.IsNullOrEmpty(document1.U_MaintenanceOrder))
                        {
                            break;
                        }
                        FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", document1.U_MaintenanceOrder, API.Core.ObjectTypes.DORBEFEN_MainOrd);

                        break;

                    case "ChkCodeLnk":
                        IInspectionReading document3 = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading) as IInspectionReading;
                        document3.LoadFromForm(form);
                        if (string.IsNullOrEmpty(document3.U_CheckCode))
                        {
                            break;
                        }
                        FormOpener.OpenMasterDataForm("DORBEFEN_TempCheck", document3.U_CheckCode, API.Core.ObjectTypes.DORBEFEN_TempCheck, false);
                        break;

                    case "TempMOLnk":
                        IInspectionReading document4 = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading) as IInspectionReading;
                        document4.LoadFromForm(form);
                        if (string.IsNullOrEmpty(document4.U_TemplateMainOrder))
                        {
                            break;
                        }
                        FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", document4.U_TemplateMainOrder, API.Core.ObjectTypes.DORBEFEN_MainOrdTemp, false);

                        break;

                    // The priority link opens the priority form without reading the document,
                    // since no key is passed to it.
                    case "MoPrtyLnk":
                        FormDispatcher.Dispatch("DORBEFEN_Priority").LoadForm();
                        break;
                    case "MoFoUpLnk":
                        IInspectionReading document7 = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading) as IInspectionReading;
                        document7.LoadFromForm(form);
                        if (string.IsNullOrEmpty(document7.U_FollowUpMaintenanceOrder))
                        {
                            break;
                        }
                        FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", document7.U_FollowUpMaintenanceOrder, API.Core.ObjectTypes.DORBEFEN_MainOrd);
                        break;
                    default:
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after an item press and first lets the base class handle it. The form is taken only
        /// after the base call, so it can still be null in the finally when that call throws.
        /// </summary>
        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = null;
            try
            {
                base.OnItemPressedAfter(FormUID, ref itemEvent);
                form = itemEvent.CurrentForm;
                switch (itemEvent.ItemUID)
                {
                    // A tab switch recalculates which controls are enabled or visible for the
                    // current document, except in find mode.
                    case "CheckPTab":
                    case "RmkTab":
                    case "TestTab":
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                        {
                            RefreshFormControls(form);
                        }
                        break;
                    // Toggling the confirm-zero box reruns the template maintenance order rules on
                    // the document, updates controls, and writes the result back.
                    case "CnfmZroCbx":
                        IInspectionReading document = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading) as IInspectionReading;
                        document.LoadFromForm(form);
                        (document as InspectionReadingDocument).SetTemplateMaintenanceOrderProperties();
                        InspectionReadingDocument.UISetFormControls(form, document);
                        document.LoadToForm(form);
                        break;
                    case "ClsChckBtn":
                        CloseCheckpoint(form);
                        break;
                    // After a successful add while the form is still in add mode, menu 1291 is
                    // activated. Controls are refreshed only if the form is still in add mode
                    // after that menu runs.
                    case "1":
                        try
                        {
                            form.Freeze(true);
                            if (form.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE && itemEvent.ActionSuccess)
                            {
                                ConnectionHolder.Application.Menus.Item("1291").Activate();
                                if (form.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {
                                    RefreshFormControls(form);
                                }
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;
                }
            }
            finally
            {
                // Releases the freeze set in OnItemPressedBefore for tab clicks. When the form was
                // never obtained, it is looked up again by its UID and unfrozen.
                if (IsFolder(itemEvent.ItemUID))
                {
                    if (form != null)
                        form.Freeze(false);
                    else
                        UnfreezeForm(FormUID);
                }
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Uses the "Load" user data source as a countdown of matrix loads to cancel. With a value
        /// of "2", the next two loads are cancelled and the value goes 2 → 1 → 0; the third load
        /// goes ahead.
        /// </summary>
        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.DataSource db = form.DataSources;
            SAPbouiCOM.UserDataSources dbs = db.UserDataSources;
            SAPbouiCOM.UserDataSource userDataSource = dbs.Item("Load");
            try
            {
                // A value that does not parse as an integer throws here; the empty catch below
                // swallows it and the load goes ahead.
                int res = Convert.ToInt32(userDataSource.ValueEx);
                if (res > 0)
                {
                    SetBubbleEvent(false);
                    userDataSource.ValueEx = (--res).ToString();
                };
            }
            catch { }
            finally
            {
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(dbs);
                Memory.ReleaseComObject(db);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Fills the findings combo box before it opens, so its entries match the check code
        /// currently on the form.
        /// </summary>
        [Log]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            switch (itemEvent.ItemUID)
            {
                case "FindingCmb":
                    InspectionReadingForm.FillFindingsComboBox(form);
                    break;
            }
            Memory.ReleaseComObject(form);
        }

        /// <summary>
        /// Reacts to combo box selections. View and find mode are skipped, so browsing or searching
        /// never renumbers or recalculates the document.
        /// </summary>
        [Log]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_VIEW_MODE || form.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                {
                    return;
                }
                switch (itemEvent.ItemUID)
                {
                    // A new series gets its next document number from DocumentSeriesTools. A
                    // series value that fails to parse leaves series at 0, and that 0 is used in
                    // the lookup.
                    case "SeriesCmb":
                        var items = form.Items;
                        SAPbouiCOM.Item seriesItem = items.Item("SeriesCmb");
                        var cmb = seriesItem.Specific as SAPbouiCOM.ComboBox;
                        SAPbouiCOM.ValidValue val = cmb.Selected;
                        try
                        {
                            string value = val.Value;
                            IInspectionReading document = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading) as IInspectionReading;
                            document.LoadFromForm(form);
                            int series = 0;
                            Int32.TryParse(value, out series);
                            document.Series = series;
                            var docNumItem = items.Item("DocNumTbx");
                            SAPbouiCOM.EditText docNum = docNumItem.Specific as SAPbouiCOM.EditText;
                            try
                            {
                                // The number is written straight to DocNumTbx before LoadToForm
                                // runs, and the document's Series is set to the chosen value at
                                // the same time.
                                docNum.Value = DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_InspRead", document.Series).ToString();
                            }
                            finally
                            {
                                Memory.ReleaseComObject(docNum);
                                Memory.ReleaseComObject(docNumItem);
                            }

                            document.LoadToForm(form);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(val);
                            Memory.ReleaseComObject(cmb);
                            Memory.ReleaseComObject(seriesItem);
                            Memory.ReleaseComObject(items);
                        }
                        break;
                    // Choosing a finding reruns the template maintenance order rules, then updates
                    // controls and form values to match.
                    case "FindingCmb":
                        IInspectionReading documentDefault = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading) as IInspectionReading;
                        documentDefault.LoadFromForm(form);


                        (documentDefault as InspectionReadingDocument).SetTemplateMaintenanceOrderProperties();
                        InspectionReadingDocument.UISetFormControls(form, documentDefault);
                        documentDefault.LoadToForm(form);
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// In add mode the form is read into a document and written straight back, so the new form
        /// shows the values as the document object holds them.
        /// </summary>
        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                {
                    IInspectionReading document = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading) as IInspectionReading;
                    document.LoadFromForm(form);
                    document.LoadToForm(form);
                }
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Acts only when a listed item was really changed. The form is released on both branches
        /// because it is obtained before the check.
        /// </summary>
        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                try
                {
                    form.Freeze(true);
                    switch (itemEvent.ItemUID)
                    {
                        case "ValueTbx":
                        case "AspPntTbx":

                            IInspectionReading document = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading) as IInspectionReading;
                            document.LoadFromForm(form);
                            // A value of exactly 0 in ValueTbx sets ConfirmZero to Yes before the
                            // template maintenance order rules run, so those rules see the
                            // confirmed zero.
                            if (itemEvent.ItemUID == "ValueTbx" && document.U_Value == 0)
                            {
                                document.U_ConfirmZero = YesNoType.Yes;
                            }
                            (document as InspectionReadingDocument).SetTemplateMaintenanceOrderProperties();
                            InspectionReadingDocument.UISetFormControls(form, document);
                            document.LoadToForm(form);
                            break;

                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            else
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Claims an item event only for forms of type DORBEFEN_InspRead.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_InspRead";
        }
        #endregion

        /// <summary>
        /// Lists the three tab items whose clicks are wrapped in a freeze across
        /// OnItemPressedBefore and OnItemPressedAfter.
        /// </summary>
        private static bool IsFolder(string itemUID)
        {
            return itemUID == "CheckPTab"
                || itemUID == "RmkTab"
                || itemUID == "TestTab";
        }

        /// <summary>
        /// Fallback unfreeze used when OnItemPressedAfter has no form object. The form is looked up
        /// by UID, and any failure is registered as an error, not thrown, so it cannot escape the
        /// finally that calls it.
        /// </summary>
        private static void UnfreezeForm(string formUID)
        {
            SAPbouiCOM.Form form = null;
            try
            {
                form = ConnectionHolder.Application.Forms.Item(formUID);
                form.Freeze(false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError($"Could not unfreeze form {formUID} after a folder switch", true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Reads the form into a document and applies its control state without writing values
        /// back, so only enabled or visible state changes. Used on tab switches and after an add.
        /// </summary>
        [Log]
        internal static void RefreshFormControls(SAPbouiCOM.Form form)
        {
            IInspectionReading document = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading) as IInspectionReading;

            document.LoadFromForm(form);
            InspectionReadingDocument.UISetFormControls(form, document);
        }

        /// <summary>
        /// Runs the document's close-checkpoint rule, writes the result and control state to the
        /// form, and moves an OK-mode form to update mode. It then clicks item "1", which raises
        /// that item's press events, including the "1" case of OnItemPressedAfter. Any exception is
        /// shown on the status bar. The form itself is left for the caller to release.
        /// </summary>
        private static void CloseCheckpoint(SAPbouiCOM.Form form)
        {
            form.Freeze(true);
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item cmdExist = items.Item("1");
            try
            {
                IInspectionReading document = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_InspectionReading) as IInspectionReading;
                document.LoadFromForm(form);
                (document as InspectionReadingDocument).CloseCheckPoint();
                document.LoadToForm(form);
                InspectionReadingDocument.UISetFormControls(form, document);
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                cmdExist.Click();
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(cmdExist);
                Memory.ReleaseComObject(items);
            }
        }

        private Dictionary<string, string> GetFindings(string code)
        {
            var retVal = new Dictionary<string, string>();

            QueryManager qm = new QueryManager();

            qm.SimpleTableName = "@DORBEFEN_TCH1";
            qm.SetSimpleResultFields("U_FindCode",
                "U_Description");

            qm.SetSimpleWhereFields("Code",
                "U_Select");

            using (CTRecordset recordSet = qm.ExecuteSimpleParameters(string.Empty, code, "Y"))
            {
                int recordCount = recordSet.RecordCount;
                if (recordCount == 0)
                    return retVal;

                for (int i = 0; i < recordCount; i++)
                {
                    string key = recordSet.Fields.Item("U_FindCode").Value;
                    string value = recordSet.Fields.Item("U_Description").Value;

                    if (!retVal.Keys.Contains(key))
                    {
                        retVal.Add(key, value);
                    }
                    recordSet.MoveNext();
                }

                return retVal;
            }
        }

        /// <summary>
        /// Rebuilds the FindingCmb entries from the check code on the form. Existing entries are
        /// first removed one by one at index 0.
        /// </summary>
        private void FillFindingsComboBox(Form form)
        {
            form.Freeze(true);
            Items items = form.Items;
            Item findingItem = items.Item("FindingCmb");
            var comboBox = findingItem.Specific as ComboBox;
            ValidValues validValues = comboBox.ValidValues;

            try
            {
                int count = validValues.Count;
                if (count > 0)
                {
                    // Removing index 0 count times empties the list, because each removal shifts
                    // the remaining entries down by one.
                    for (int counter = 0; counter < count; counter++)
                    {
                        validValues.Remove(0, BoSearchKey.psk_Index);
                    }
                }
                // The document is created with the DORBEFEN_UCO_InspectionReading object type and
                // a direct cast, so a result of another type throws instead of yielding null.
                IInspectionReading udo = (IInspectionReading) UdoFactoryClass
                    .CreateDocument("", ObjectTypes.DORBEFEN_UCO_InspectionReading);
                udo.LoadFromForm(form);
                // Without a check code the combo box stays empty; the finally still unfreezes the
                // form and releases the COM objects.
                if (string.IsNullOrWhiteSpace(udo.U_CheckCode))
                    return;

                foreach (var find in GetFindings(udo.U_CheckCode))
                {
                    validValues.Add(find.Key.ToString(), find.Value);
                }
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(comboBox);
                Memory.ReleaseComObject(findingItem);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
