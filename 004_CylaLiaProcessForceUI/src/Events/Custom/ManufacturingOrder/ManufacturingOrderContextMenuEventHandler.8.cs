/*
 * Responds to menu and context-menu clicks on the manufacturing order form once SAP Business One
 * has processed them, choosing what to do from the clicked menu's UID. Most branches build an
 * empty manufacturing order document through UdoFactoryClass and fill it from the form with
 * LoadFromForm. The values read from it are then used to open another form, fill static properties
 * of a report form, or call helpers of this partial class and of ManufacturingOrderEventHandler.
 * The UID is tested in a fixed order, and every test runs even after an earlier one has matched:
 * two header checks, the matrix add/delete handling, InvokeUIActions, a switch, prefix tests, and
 * then report and stock-document checks. Only the last group has handlers that show COM errors or
 * rethrow other errors with an inner message. The form's COM reference is released when the main
 * block ends.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using System;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Forms.Custom.SubcontractingProcurmentReport;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeBookingReport;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingActualTaskProgressReport;
using CylaLia.Core.DI.Database.QB;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Connection;
using CylaLia.Core.Messaging;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Attributes;
using CylaLia.Core;
using CylaLia.Core.DI.SDKQueries.UDF;
using System.Linq;
using CylaLia.Core.Interfaces;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Forms.Screens;
using CylaLia.Core.UI.Forms.ScreenIdentifiers;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationRelationPert;
using CylaLia.ProcessForce.UI.Forms.Custom.SubcontractingMaterialReport;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeQuantityRegistration;
using CylaLia.ProcessForce.API.Common.RoutingOperationRelations;
using CylaLia.ProcessForce.UI.Forms.Custom.MaterialsShortage;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager;
using CylaLia.ProcessForce.UI.Events.Helpers.Other;
using CylaLia.ProcessForce.UI.Forms.SDK.Resource;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrder;
using static CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus.Tools;
using CylaLia.Core.Actions.Generic;
using CylaLia.ProcessForce.API.Actions.ManufacturingOrder;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Forms.Custom.ProductionGenEntry;
using CylaLia.ProcessForce.UI.Forms.Custom.ProductionGenExit;
using CylaLia.ProcessForce.API.UI.Selectors;
using CylaLia.ProcessForce.UI.Services;
using CylaLia.ProcessForce.API.Core.Resources;
using CylaLia.ProcessForce.API.Helpers;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Actions.CreateAdjustment;
using CylaLia.ProcessForce.API.Actions.CreateAdjustment.HelpStructures;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.Core.Common;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Runs after the menu action itself. BubbleEvent is never read here. currentForm is taken
        /// from the event once, and every branch works on it. Not every branch refers to it through
        /// this local; some use menuEvent.CurrentForm.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var currentForm = menuEvent.CurrentForm;
            // For this UID the form is made ready for a new document. The Series combo is reloaded
            // in add mode, the default series and its next number go into header row 0, and the
            // form's data tables are cleared.
            if (menuEvent.MenuUID == "1282")
            {
                // Freezing stops redraws while several values change. The finally block unfreezes
                // the form even if loading the series or writing the data source throws.
                currentForm.Freeze(true);
                try
                {
                    (menuEvent.CurrentForm.Items.Item("Series").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);
                    int docNum = 0;
                    // Returns the series ID and fills docNum through the ref argument. Both values
                    // are then written to row 0 of the header data source @DORBEFEN_OMOR. A series
                    // of 12 with next number 1005 would become "12" and "1005".
                    int seriesID = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), "DORBEFEN_ManufacOrd", ref docNum, null);
                    SAPbouiCOM.DBDataSource dataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
                    dataSource.SetValue("Series", 0, seriesID.ToString());
                    dataSource.SetValue("DocNum", 0, docNum.ToString());
                    ManufacturingOrderEventHandler.ClearAllDataTables(currentForm);
                }
                finally
                {
                    currentForm.Freeze(false);
                }

            }
            // Opens the MRP relation map plugin for the order shown on the form. Only docType and
            // docKey carry real values. docLineNum is fixed at "0", unrealized recommendations are
            // off, and the rest are empty strings.
            if (menuEvent.MenuUID == ManufacturingOrderContextMenuInitializer.ShowMRPRelationMap)
            {
                currentForm.Freeze(true);
                try
                {
                    // The factory returns an empty document, so LoadFromForm is needed before
                    // DocEntry holds the key of the order on screen.
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MORDocument) as API.Documents.ManufacturingOrder.IManufacturingOrder;
                    (udo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                    string Id = "DORBEFEN_PPF_MAP";
                    Dictionary<string, string> parameters = new Dictionary<string, string>
                    {
                        { "recCode", string.Empty },
                        { "scenarioCode", string.Empty },
                        { "docType", "DORBEFEN_ManufacOrd" },
                        { "docKey", udo.DocEntry.ToString() },
                        { "docLineNum", "0" },
                        { "includeUnrealizedRecommendations", "false" },
                        { "runId", string.Empty }
                    };
                    FormOpener.OpenAppEnginePluginForm(Id, parameters);

                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            // The finally of this outer try releases currentForm. That includes the early return
            // in the inventory-adjustment branch. The two header branches above run before this
            // try, so their errors skip the release.
            try
            {
                try
                {

                    // Handles adding and deleting matrix rows through the shared
                    // MatrixContextMenuManager. A fresh document object is handed over as the
                    // target of the row change. Both cases dispose the context menu afterwards.
                    if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == ContextMenuEventType.Create)
                    {
                        // On the SalesOrd matrix, Create adds no row here; the menu is only
                        // disposed. On any other matrix, the row is added and revision fields are
                        // enabled or disabled for the new document's U_Status.
                        if (MatrixContextMenuManager.GetMatrixUid(menuEvent) != "SalesOrd")
                        {
                            API.Documents.ManufacturingOrder.IManufacturingOrder newManufacturingOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MORDocument);
                            MatrixContextMenuManager.AddRow(menuEvent, newManufacturingOrder);
                            (newManufacturingOrder as IUIManufacturingOrder).EnableDisableRevisions(menuEvent.CurrentForm, newManufacturingOrder.U_Status, false);
                        }
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    }
                    else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == ContextMenuEventType.Delete)
                    {
                        // For Delete, the manager removes the row using a newly created, unloaded
                        // document object.
                        MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MORDocument) as API.Documents.ManufacturingOrder.IManufacturingOrder);
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    }
                }
                catch (API.Core.UDOException e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
                // Called for every menu UID, whatever matched above and before the switch.
                InvokeUIActions(menuEvent);

                // Exceptions thrown in the switch cases and prefix checks below are not caught by
                // any handler in this method. They leave the method after the outer finally
                // releases the form.
                switch (menuEvent.MenuUID)
                {
                    // Builds the PERT chart of operation relations from the order's current form
                    // values. A missing licence shows its message on the status bar. Any other
                    // exception ends the branch without a message, and the finally still unfreezes
                    // the form.
                    case "DORBEFEN_OpOperRel":
                        currentForm.Freeze(true);
                        try
                        {
                            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MORDocument) as API.Documents.ManufacturingOrder.IManufacturingOrder;
                            (udo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

                            var newForm = FormDispatcher.Dispatch("DORBEFEN_OpRlPrt").LoadForm();
                            var dSources = newForm.DataSources.UserDataSources;
                            OperationRelationPertForm.InitializePertChartOperations(newForm, udo);
                        }
                        catch (CylaLia.Core.Licencing.NoLicenceException e)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                        catch (Exception)
                        {

                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                        break;
                    // Activity creation and the activity report are done by helpers of this class,
                    // each given the current form.
                    case "DORBEFEN_MORAddActVty":
                        CreateActivity(menuEvent.CurrentForm);
                        break;
                    case "DORBEFEN_MORActRpt":
                        OpenActivityReport(menuEvent.CurrentForm);
                        break;
                    // Drives a chain of standard screens. After each activation or click, the next
                    // form is read from Forms.ActiveForm, so the steps must run in this order.
                    // Only the header of the order is loaded, because only U_ItemCode and
                    // U_Revision are needed.
                    case "DORBEFEN_AvailableToPromise":
                        var atpudo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MORDocument) as API.Documents.ManufacturingOrder.IManufacturingOrder;
                        (atpudo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm, new string[] { "header" });
                        var ItemCode = atpudo.U_ItemCode;
                        var Revision = atpudo.U_Revision;
                        ConnectionHolder.Application.Menus.Item("1763").Activate();

                        // Items 9 and 11 of the form opened by the menu both get the order's item
                        // code. Clicking item 1 then makes the form used as scheduling the active
                        // one.
                        var atpForm = ConnectionHolder.Application.Forms.ActiveForm;
                        (atpForm.Items.Item("9").Specific as SAPbouiCOM.EditText).Value = ItemCode;
                        (atpForm.Items.Item("11").Specific as SAPbouiCOM.EditText).Value = ItemCode;
                        atpForm.Items.Item("1").Click();
                        atpForm.Freeze(true);

                        var scheduling = ConnectionHolder.Application.Forms.ActiveForm;
                        scheduling.Freeze(true);
                        (scheduling.Items.Item("10000053").Specific as SAPbouiCOM.ComboBox).Select("7", SAPbouiCOM.BoSearchKey.psk_ByValue);
                        (scheduling.Items.Item("6").Specific as SAPbouiCOM.Matrix).Columns.Item("1").Cells.Item(1).Click(SAPbouiCOM.BoCellClickType.ct_Double, 0);
                        var ownRequestForm = ConnectionHolder.Application.Forms.ActiveForm;
                        // The order's revision is stored under key "revision" for that form's UID.
                        // Item 9 is then hidden, and ControlReplaceManager loads on the form. All
                        // three forms are unfrozen only after this.
                        FormDataHolder.SetResource(ownRequestForm.UniqueID, "revision", Revision);
                        ownRequestForm.Freeze(true);
                        ownRequestForm.Items.Item("9").Visible = false;
                        ControlReplaceManager.Load(ownRequestForm);
                        atpForm.Freeze(false);
                        scheduling.Freeze(false);
                        ownRequestForm.Freeze(false);
                        break;
                    // Opens the operation details form as a child of the order form. The child's
                    // UID goes into the parent's ChildForm data source, and the parent's UID goes
                    // into the child's FatherUID, so each form can find the other.
                    case "DORBEFEN_MOR_OPRBindOpen":
                        var udoOper = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MORDocument) as API.Documents.ManufacturingOrder.IManufacturingOrder;

                        (udoOper as UIUDOBean).LoadFromForm(menuEvent.CurrentForm, true);

                        var form1 = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MorOperDet").LoadForm();
                        try
                        {
                            form1.Freeze(true);
                            var parentIDdatasource = menuEvent.CurrentForm.DataSources.UserDataSources.Item("ChildForm");
                            parentIDdatasource.Value = form1.UniqueID;
                            form1.DataSources.UserDataSources.Item("FatherUID").Value = menuEvent.CurrentForm.UniqueID;

                            // The loaded document is stored in FormDataHolder under the child's
                            // UID with key "udo". Operations are then copied into the child's data
                            // table and combo box. These two calls need the concrete
                            // ManufacturingOrder type; with another type the cast gives null.
                            FormDataHolder.SetResource(form1.UniqueID, "udo", udoOper);
                            (udoOper as API.Documents.ManufacturingOrder.ManufacturingOrder).LoadOperationsToDataTable(form1);
                            (udoOper as API.Documents.ManufacturingOrder.ManufacturingOrder).LoadOperationsToComboBox(form1);
                        }
                        finally
                        {
                            form1.Freeze(false);

                        }

                        break;
                    // Subcontracting purchase orders and purchase requests for services are
                    // created by helpers that receive the whole event.
                    case "SubCntrCrtPO":

                        CreatePurchaseOrderForService(menuEvent);

                        break;

                    case "SubCntrCrtPR":

                        CreatePurchaseRequestForService(menuEvent);

                        break;
                    // Recalculates operation times. The break inside the Freeze check leaves the
                    // switch only; the prefix checks after it still run.
                    case "DORBEFEN_ReclcOperations":
                        var udoRecalc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MORDocument) as API.Documents.ManufacturingOrder.IManufacturingOrder;

                        (udoRecalc as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                        if (udoRecalc.U_Freeze == YesNoType.YES)
                        {
                            ConnectionHolder.Application.StatusBar.SetSystemMessage(
                                        Translation.GetTranslatedMessage("MOR_CantRescheduleForFreezedMOR"),
                                        SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                            break;
                        }

                        DateTime reqTime = udoRecalc.U_RequiredDate;
                        // DateTime.MinValue means no required date was set. Without one, a warning
                        // is shown and nothing is recalculated. With one, times are recalculated
                        // only if ValidateResourceBalancing accepts the document; otherwise an
                        // error is shown.
                        if (udoRecalc.U_RequiredDate != DateTime.MinValue)
                        {
                            if (this.ValidateResourceBalancing(udoRecalc))
                                CrealculateOperaitionTimes(menuEvent.CurrentForm);
                            else
                                ConnectionHolder.Application.StatusBar.SetSystemMessage(Translation.GetTranslatedMessage("DORBEFEN_CantRescheduleRscBalancingError"),
                                    SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetSystemMessage(Translation.GetTranslatedMessage("DORBEFEN_RequiredTimeIsNeeded"),
                                        SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                        }
                        break;
                    // Deletes the selected rows of the SalesOrd matrix from the order's
                    // SalesOrders lines. Matrix rows are 1-based while DelRowAtPos is 0-based,
                    // hence IsRowSelected(i + 1) and DelRowAtPos(i).
                    case "del|DORBEFEN_ManufacOrd|SalesOrd|@DORBEFEN_MOR6":
                        var matrix = (menuEvent.CurrentForm.Items.Item("SalesOrd").Specific as SAPbouiCOM.Matrix);
                        for (int i = 0; i < matrix.RowCount; i++)
                        {
                            if (matrix.IsRowSelected(i + 1))
                            {
                                // For each selected row, the document is reloaded from the form
                                // and written back after the delete, so the form reflects each
                                // single removal.
                                var YourUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MORDocument) as API.Documents.ManufacturingOrder.IManufacturingOrder;
                                (YourUDO as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                                // When only one sales order line exists, an empty line is added
                                // first. Deleting the selected line then leaves one empty line
                                // rather than an empty collection. For example, a count of 1
                                // becomes 2, and after the delete at position 0 it is 1 again.
                                if (YourUDO.SalesOrders.Count == 1)
                                {
                                    YourUDO.SalesOrders.Add();
                                }
                                YourUDO.SalesOrders.DelRowAtPos(i);

                                (YourUDO as UIUDOBean).LoadToForm(menuEvent.CurrentForm);
                                // Switching from OK to UPDATE mode makes the removal a pending
                                // change the user has to save.
                                if (menuEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                {
                                    menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        break;
                    // Copies the shown order into a new unsaved document. Data tables are saved
                    // and the whole form is read before the form enters ADD mode. The form is set
                    // up for Planned status, and the copy is cloned.
                    case "morCopyMn":
                        menuEvent.CurrentForm.Freeze(true);
                        var copyUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MORDocument) as API.Documents.ManufacturingOrder.IManufacturingOrder;
                        ManufacturingOrderEventHandler.SaveAllDataTables(menuEvent.CurrentForm, true);
                        (copyUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm, true);
                        menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
                        API.Documents.ManufacturingOrder.ManufacturingOrder.UISetFormByStatus(currentForm, ManufacturingOrderStatus.Planned, true);
                        copyUdo.Clone();
                        var loadingProvider = new ManufacturingOrderProductionDataLoadingProvider();
                        // The header price is not kept from the source. It is looked up again from
                        // the copy's item, warehouse, revision and routing code before the copy is
                        // written to the form.
                        copyUdo.U_Price = loadingProvider.GetReceiptPriceForHeader(copyUdo.U_ItemCode, copyUdo.U_Warehouse, copyUdo.U_Revision, copyUdo.U_RtgCode);
                        (copyUdo as UIUDOBean).LoadToFormWithDuplicate(menuEvent.CurrentForm);
                        var t = currentForm.Items;
                        var t1 = t.Item("Series");
                        var by = t1.Specific as SAPbouiCOM.ComboBox;
                        var ManufacturingOrderDoc = 0;
                        // As in the 1282 branch, the series list is reloaded in add mode, and the
                        // default series and next document number go into header row 0.
                        var seriesId = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), "DORBEFEN_ManufacOrd", ref ManufacturingOrderDoc, null);
                        var tt = currentForm.DataSources;
                        var tt1 = tt.DBDataSources;
                        var tt2 = tt1.Item("@DORBEFEN_OMOR");
                        try
                        {
                            by.ValidValues.LoadSeries("DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);
                            tt2.SetValue("Series", 0, seriesId.ToString());
                            tt2.SetValue("DocNum", 0, ManufacturingOrderDoc.ToString());

                        }
                        finally
                        {
                            // The intermediate COM objects taken from the form (items, combo, data
                            // sources) are released whether or not setting the series succeeds.
                            Memory.ReleaseComObject(tt2, tt1, tt, by, t1, t);
                        }
                        menuEvent.CurrentForm.Freeze(false);
                        break;
                    // The three time-recording entries each go to their own helper with the
                    // current form.
                    case "DORBEFEN_M_TIMEREC":
                        CreateTimeReocrding(menuEvent.CurrentForm);
                        break;
                    case "DORBEFEN_M_TR_RSC":
                        CreateTimeRecordingResource(menuEvent.CurrentForm);
                        break;
                    case "DORBEFEN_M_TR_OPR":
                        CreateTimeRecordingOper(menuEvent.CurrentForm);
                        break;
                    // The static DocEntry of the report form is set before the form is loaded; the
                    // order matters.
                    case "SubCntrMatReports":
                        var udoRpt = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MORDocument) as API.Documents.ManufacturingOrder.IManufacturingOrder;
                        (udoRpt as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                        SubcontractingMaterialReportForm.DocEntry = udoRpt.DocEntry;
                        FormDispatcher.Dispatch("DORBEFEN_SUBCMRpt").LoadForm();

                        break;
                    // Semi-product orders are created from the document as loaded from the form.
                    case "DORBEFEN_MOR_SemiProducts":
                        API.Documents.ManufacturingOrder.IManufacturingOrder morUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MORDocument);
                        (morUDO as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                        CreateSemiMor(morUDO, menuEvent.CurrentForm);

                        break;
                    case "DORBEFEN_ReclcTree":
                        CalculateOperationTimesTree(menuEvent.CurrentForm);
                        break;
                }
                // These prefix checks run after the switch whether or not a case matched. The menu
                // UID carries a suffix after the prefix.
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_MOR_ITEMeXPLODE"))
                {
                    ExplodeItem(menuEvent);
                }
                // The suffix after _MOROPERReL selects the operation. "_MOROPERReL3" gives "3", so
                // Childs["Operation"].Childs[3] is used. If the suffix is not a number,
                // int.TryParse sets id to 0, so the initial value 1 is never kept.
                if (menuEvent.MenuUID.StartsWith("_MOROPERReL"))
                {
                    currentForm.Freeze(true);
                    try
                    {
                        var udoMOR = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MORDocument) as API.Documents.ManufacturingOrder.IManufacturingOrder;
                        RoutingOperationRelationManager m = new RoutingOperationRelationManager();
                        (udoMOR as UIUDOBean).LoadFromForm(menuEvent.CurrentForm, true);
                        var ids = menuEvent.MenuUID.Replace("_MOROPERReL", "");
                        int id = 1;

                        int.TryParse(ids, out id);
                        var mor = (udoMOR as UDOBean).Childs["Operation"].Childs[id] as IBaseOperationRelation;
                        // The relation manager gets the document, the chosen operation, the
                        // relation helper and both form UIDs before Initialize is called on the
                        // new form.
                        m.UDO = udoMOR as UDOBean;
                        m.Operation = mor;
                        m.RelationHolder = udoMOR.RoutingOperationRelations as IRoutingOperationRelationsHelper;

                        var newForm = FormDispatcher.Dispatch("DORBEFEN_MOR_OPR_REL").LoadForm();
                        m.ParentForm = currentForm.UniqueID;
                        m.U_FormUID = newForm.UniqueID;
                        m.Initialize(newForm);
                    }
                    finally
                    {
                        currentForm.Freeze(false);
                    }
                }

                // Everything after the prefix in the menu UID is stored in the new
                // MaterialsShortage form's FatherUID. The new form's UID goes into the order
                // form's msFormUid, linking the two both ways. ItemCode and udo are set statically
                // before the form loads.
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_MOR_MATERIALS_SHORTAGE"))
                {
                    var source = menuEvent.MenuUID.Replace("DORBEFEN_MOR_MATERIALS_SHORTAGE", string.Empty);
                    var udoManufacturingOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MORDocument) as API.Documents.ManufacturingOrder.IManufacturingOrder;
                    (udoManufacturingOrder as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                    MaterialsShortageForm.ItemCode = udoManufacturingOrder.U_ItemCode;
                    MaterialsShortageForm.udo = udoManufacturingOrder;
                    var form = FormDispatcher.Dispatch("MaterialsShortage").LoadForm();
                    form.DataSources.UserDataSources.Item("FatherUID").Value = source;
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("msFormUid").Value = form.UniqueID;
                }

                // Only the checks in this try have the COM and generic handlers below. Each check
                // compares the full UID or its prefix, so more than one could match the same
                // click.
                try
                {
                    if (menuEvent.MenuUID == "DORBEFEN_MORATReport")
                    {
                        // DocEntry comes from row 0 of the form's first DB data source. A value
                        // that Convert.ToInt32 cannot parse goes to the generic catch.
                        ManufacturingActualTaskProgressReportForm.DocEntry = Convert.ToInt32(menuEvent.CurrentForm.DataSources.DBDataSources.Item(0).GetValue("DocEntry", 0));
                        FormDispatcher.Dispatch("DORBEFEN_MORATRpt").LoadForm();
                    }
                    if (menuEvent.MenuUID == "DORBEFEN_MORTRRpt")
                    {
                        ManufacturingTimeBookingReportForm.DocEntry = Convert.ToInt32(menuEvent.CurrentForm.DataSources.DBDataSources.Item(0).GetValue("DocEntry", 0));
                        FormDispatcher.Dispatch("DORBEFEN_MORTimeRep").LoadForm();
                    }
                    if (menuEvent.MenuUID == "DORBEFEN_MORQTRRpt")
                    {
                        // RowNr is the grid row recorded by the context menu initializer. Line
                        // number, operation code and resource code are read from that row of
                        // OprRscGrdDT, trimmed, and set as statics before the registration form
                        // loads.
                        var rowNr = ManufacturingOrderContextMenuInitializer.RowNr;

                        var dt = currentForm.DataSources.DataTables.Item("OprRscGrdDT");
                        int docEntry = Convert.ToInt32(currentForm.DataSources.DBDataSources.Item(0).GetValue("DocEntry", 0));
                        int id = Convert.ToInt32(dt.GetValue("U_LineNum", rowNr));
                        string operationCode = dt.GetValue("U_OprCode", rowNr).Trim();
                        string resource = dt.GetValue("U_RscCode", rowNr).Trim();
                        ManufacturingTimeQuantityRegistrationForm.DocEntry = docEntry;
                        ManufacturingTimeQuantityRegistrationForm.LineNum = id;
                        ManufacturingTimeQuantityRegistrationForm.OperationCode = operationCode;
                        ManufacturingTimeQuantityRegistrationForm.ResourceCode = resource;
                        FormDispatcher.Dispatch("DORBEFEN_TQR").LoadForm();
                    }
                    // The production issue and receipt variants (normal, rework, all, coproducts,
                    // scrap) are each handed to their own helper with the current form.
                    if (menuEvent.MenuUID == "DORBEFEN_forProd")
                    {
                        CreateInventoryGenExit(menuEvent.CurrentForm);
                    }
                    if (menuEvent.MenuUID == "SubCntrReports")
                    {
                        SubcontractingProcurmentReportForm.DocEntry = Convert.ToInt32(menuEvent.CurrentForm.DataSources.DBDataSources.Item(0).GetValue("DocEntry", 0));
                        FormDispatcher.Dispatch("DORBEFEN_SUBCRpt").LoadForm();
                    }
                    if (menuEvent.MenuUID == "DORBEFEN_fromProd")
                    {
                        CreaeInventoryGenEntry(menuEvent.CurrentForm, menuEvent.CurrentForm);
                    }
                    if (menuEvent.MenuUID == "DORBEFEN_forProdRwrk")
                    {
                        CreateInventoryGenExitRework(menuEvent.CurrentForm);
                    }
                    if (menuEvent.MenuUID == "DORBEFEN_fromProdAll")
                    {
                        CreateInventoryGenAntryAll(menuEvent.CurrentForm);
                    }
                    if (menuEvent.MenuUID == "DORBEFEN_fromProdCoproduct")
                    {
                        CreateInventoryGenEntryCoproducts(menuEvent.CurrentForm, menuEvent.CurrentForm);
                    }
                    if (menuEvent.MenuUID == "DORBEFEN_fromProdScrap")
                    {
                        CreateInventoryGenEntryScrpas(menuEvent.CurrentForm);
                    }
                    if (menuEvent.MenuUID.Equals("DORBEFEN_InvAdj"))
                    {
                        // The right-clicked row of the Documents matrix is only used to read its
                        // noCol cell. The parsed value replaces row and is the line number passed
                        // to GetDocumentsLine. If noCol is not numeric, the method returns, and
                        // the outer finally still releases the form.
                        var row = CylaLia.Core.UI.Events.Helpers.RightClickMenuInfo.Instance.Row;
                        var gridMOs = currentForm.Items.Item("Documents").Specific as SAPbouiCOM.Matrix;
                        if (!int.TryParse(gridMOs.GetCellSpecific("noCol", row).Value, out row))
                            return;

                        // The document is read from the form only to get its DocEntry. A second
                        // document is then loaded by that key, so the adjustment works on the
                        // stored order rather than on unsaved form values.
                        manufacturingOrderUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MORDocument);

                        (manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                        var docEntry = manufacturingOrderUdo.DocEntry;

                        manufacturingOrderUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MORDocument);
                        (manufacturingOrderUdo as IUDOBean).GetByKey(docEntry.ToString());

                        var routingLine = ManufacturingOrderForm.GetDocumentsLine(currentForm, row);
                        ICreateAdjustment adjustment = UdoFactoryClass.CreateAction(string.Empty, ActionType.CreateAdjustment);

                        adjustment.ManufacturingOrder = manufacturingOrderUdo;
                        adjustment.ItemCode = routingLine.ItemCode;
                        adjustment.OperEntry = routingLine.OperationEntry;
                        adjustment.OperLine = routingLine.OperationLine;
                        // Operation type "59" selects FiscalProductionOutAdjustment and "60"
                        // selects ExpenseAdjustment. Any other type leaves AdjustmentType as the
                        // action was created.
                        if (routingLine.OperationType == "59")
                        {
                            adjustment.AdjustmentType = AdjustmentEnums.AdjustmentType.FiscalProductionOutAdjustment;
                        }
                        else if (routingLine.OperationType == "60")
                        {
                            adjustment.AdjustmentType = AdjustmentEnums.AdjustmentType.ExpenseAdjustment;
                        }
                        // On success, the order's document form is opened for the same DocEntry so
                        // the result is shown. On failure, a translated error is shown.
                        if (adjustment.DoAction(out object bean))
                        {
                            FormOpener.OpenDocumentForm(currentForm, manufacturingOrderUdo.DocEntry.ToString(), ObjectTypes.MORDocument);
                        }
                        else
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_MANUFACTURING_ORDER_ADJUSTMENTS_PROCEED");
                        }
                    }
                    // The header variants pass the order's single DocEntry to the operations issue
                    // or receipt selector, together with the event.
                    if (menuEvent.MenuUID.Equals("DORBEFEN_MOROprHead"))
                    {
                        manufacturingOrderUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MORDocument);
                        (manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

                        int docEntry = manufacturingOrderUdo.DocEntry;
                        OpenOperationsIssueSelector(new int[] { docEntry }, menuEvent);

                    }
                    // The suffix is a 1-based operation line. "DORBEFEN_MOROprRow2" gives 2, so
                    // SetCurrentLine(1) is called and the second operation's U_LineNum is issued.
                    // A non-numeric suffix makes TryParse set line to 0, so the call becomes
                    // SetCurrentLine(-1).
                    if (menuEvent.MenuUID.StartsWith("DORBEFEN_MOROprRow"))
                    {

                        manufacturingOrderUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MORDocument);
                        (manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                        var opr = menuEvent.MenuUID.Replace("DORBEFEN_MOROprRow", "");
                        int line = 1;
                        int.TryParse(opr, out line);

                        manufacturingOrderUdo.RoutingOperations.SetCurrentLine(line - 1);

                        ManufacturingOrderEventHandler.CreateOperationsIssue(manufacturingOrderUdo.DocEntry, new int[] { manufacturingOrderUdo.RoutingOperations.U_LineNum }, manufacturingOrderUdo, menuEvent.CurrentForm);

                    }
                    // Same suffix rule as the issue row variant above, but the selected operation
                    // line is passed to CreateOperationsReceipt instead.
                    if (menuEvent.MenuUID.StartsWith("DORBEFEN_MORRcptOprRow"))
                    {

                        manufacturingOrderUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MORDocument);
                        (manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                        var opr = menuEvent.MenuUID.Replace("DORBEFEN_MORRcptOprRow", "");
                        int line = 1;
                        int.TryParse(opr, out line);
                        manufacturingOrderUdo.RoutingOperations.SetCurrentLine(line - 1);


                        ManufacturingOrderEventHandler.CreateOperationsReceipt(manufacturingOrderUdo.DocEntry, new int[] { manufacturingOrderUdo.RoutingOperations.U_LineNum }, manufacturingOrderUdo, menuEvent.CurrentForm);

                    }
                    if (menuEvent.MenuUID.Equals("DORBEFEN_MORRcptOprHead"))
                    {
                        manufacturingOrderUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MORDocument);
                        (manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

                        int docEntry = manufacturingOrderUdo.DocEntry;
                        OpenOperationsReceiptSelector(new int[] { docEntry }, menuEvent);
                    }
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    // COM errors from the checks above are shown through the shared exception
                    // handler and are not rethrown.
                    CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex);
                }
                catch (Exception ex)
                {
                    // The message is taken from at most two inner levels. With ex wrapping A,
                    // which wraps B, B's message is used; anything deeper is not followed. The new
                    // exception keeps ex as its inner exception, so the full chain is still
                    // available.
                    var Error = string.Empty;
                    if (ex.InnerException == null)
                        Error = ex.Message;
                    else
                    {
                        if (ex.InnerException.InnerException == null)
                            Error = ex.InnerException.Message;
                        else Error = ex.InnerException.InnerException.Message;

                    }
                    throw new Exception(Error, ex);
                }
            }
            finally
            { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm); }
        }
    }
}
