/*
 * Reacts to menu clicks on the form whose events are enabled for "DORBEFEN_ManufacOrd" by
 * comparing the clicked MenuUID against a long series of menu IDs. The handler then reads the
 * manufacturing order from the form, opens related forms, or starts actions and inventory
 * documents. Most branches create a fresh manufacturing order object, fill it from the form with
 * LoadFromForm, and pass it on. Data reaches the opened forms through static properties set before
 * LoadForm, through FormDataHolder entries keyed by form UniqueID, or through user data sources
 * that hold parent and child form IDs. Exceptions are handled differently per section, and the
 * form's COM reference is released in the final finally block.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Actions.CreateAdjustment;
using CylaLia.ProcessForce.API.Actions.CreateAdjustment.HelpStructures;
using CylaLia.ProcessForce.API.Common.RoutingOperationRelations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingActualTaskProgressReport;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeBookingReport;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeQuantityRegistration;
using CylaLia.ProcessForce.UI.Forms.Custom.MaterialsShortage;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationRelationPert;
using CylaLia.ProcessForce.UI.Forms.Custom.SubcontractingMaterialReport;
using CylaLia.ProcessForce.UI.Forms.Custom.SubcontractingProcurmentReport;
using SAPbouiCOM;
using ManufacturingOrderDocument = CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Each menu ID is tested in its own if-block, so a click passes every test below. It runs
        /// only the blocks whose ID or prefix matches. The BubbleEvent parameter is never read; the
        /// QC blocks call SetBubbleEvent(false) instead.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The form reference is released in the outer finally at the end, so later blocks
            // reuse it rather than fetching it again.
            var form = menuEvent.CurrentForm;

            // For menu "1282" the header is reset to a numbering state. The Series combo is
            // reloaded with add-mode series, the default series and its next number are written to
            // row 0 of the header data source, and the grid data tables are cleared.
            if (menuEvent.MenuUID == "1282")
            {
                // The freeze is lifted in the finally even if loading the series or the data
                // sources throws.
                form.Freeze(true);
                try
                {
                    (menuEvent.CurrentForm.Items.Item("Series").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
                    // GetDefaultSeriesForDocument returns the series and writes the matching
                    // document number into defNum through the ref parameter.
                    int defNum = 0;
                    int defSeries = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), "DORBEFEN_ManufacOrd", ref defNum);
                    // "@DORBEFEN_OMOR" is the header data source, and its row 0 holds the single
                    // header record that Series and DocNum are written to.
                    var formDBDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
                    formDBDataSource.SetValue("Series", 0, defSeries.ToString());
                    formDBDataSource.SetValue("DocNum", 0, defNum.ToString());

                    // The data tables are cleared after Series and DocNum are set, while the form
                    // is still frozen.
                    ManufacturingOrderEventHandler.ClearAllDataTables(form);


                }
                finally
                {
                    form.Freeze(false);
                }

            }

            // This try has only a finally, so the form's COM reference is released however any of
            // the blocks below exits, including a rethrown exception.
            try
            {
                // Only a UDOException from the matrix row add or delete is caught here. It is
                // shown on the status bar and processing goes on to InvokeUIActions and the menu
                // checks.
                try
                {
                    // A "New" context menu adds a row through the order object and then enables or
                    // disables revisions by its U_Status. The SalesOrd matrix gets no row from
                    // this branch, but its context menu is still disposed.
                    if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.New)
                    {
                        if (MatrixContextMenuManager.GetMatrixUid(menuEvent) != "SalesOrd")
                        {
                            // A new order object is created for every add; AddRow receives it
                            // together with the event.
                            IManufacturingOrder udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
                            MatrixContextMenuManager.AddRow(menuEvent, udo);
                            (udo as IUIManufacturingOrder).EnableDisableRevisions(menuEvent.CurrentForm, udo.U_Status);
                        }
                        // DisposeContextMenu runs after the add, and in the Delete branch after
                        // the delete, so the temporary menu is removed in both cases.
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    }
                    else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                    {
                        // Delete works like add: a fresh order object of the same type is handed
                        // to DeleteRow.
                        MatrixContextMenuManager.DeleteRow(menuEvent, Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder);
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    }
                }
                catch (UDOException exc)
                {
                    ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }

                // InvokeUIActions runs for every click that gets this far, whatever the matrix
                // branch did, and before any MenuUID-specific block below.
                InvokeUIActions(menuEvent);

                // Operation relations
                if (menuEvent.MenuUID == "DORBEFEN_OpOperRel")
                {
                    // Any exception while building the PERT chart is displayed. The finally still
                    // unfreezes the main form.
                    form.Freeze(true);
                    // Errors while reading the order or building the chart are shown by
                    // ExceptionHandler and not rethrown, so the later menu checks still run.
                    try
                    {
                        // The order is read from the current form, including unsaved edits, and
                        // handed to the PERT form.
                        IManufacturingOrder udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                        (udo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

                        // The PERT chart form is opened first, and its operations are filled from
                        // the order loaded above.
                        Form pertChartForm = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_OpRlPrt").LoadForm();
                        var userDataSources = pertChartForm.DataSources.UserDataSources;
                        OperationRelationPertForm.InitializePertChartOperations(pertChartForm, udo);
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.DisplayException(e.Message, e, false);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }

                }
                #region QCT

                // This block opens the create picker for a QC test from the header. The active
                // item is saved before freezing so focus can be put back once the picker has run.
                if (menuEvent.MenuUID == "DORBEFEN_MOR_CreateQCT")
                {
                    var items = form.Items;
                    var ActiveITemUID = form.ActiveItem;
                    form.Freeze(true);
                    var item = items.Item("11");
                    try
                    {
                        // When focus is on HidOQTTbx, item "11" is clicked first, so focus leaves
                        // that field before the HidCQTTbx picker is triggered.
                        if (ActiveITemUID == "HidOQTTbx")
                        {
                            item.Click();
                        }
                        // The picker is clicked only while menu "15883" is checked. Otherwise a
                        // warning with the key PleaseActivateCFLPickersDisplay is shown and the
                        // event bubble is cancelled.
                        if (ConnectionHolder.Application.Menus.Item("15883").Checked)
                        {
                            Tools.FormTools.ClickPicker(form, "HidCQTTbx");
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short,
                                BoStatusBarMessageType.smt_Warning);
                            SetBubbleEvent(false);
                        }

                        // Focus is restored only if the manufacturing order form is still the
                        // active form after the picker. If the saved item cannot take focus, the
                        // catch moves focus to item "1".
                        if (ConnectionHolder.Application.Forms.ActiveForm.TypeEx == "DORBEFEN_ManufacOrd")
                        {
                            try
                            {
                                form.ActiveItem = ActiveITemUID;
                            }
                            catch
                            {
                                form.ActiveItem = "1";
                            }
                        }


                    }
                    finally
                    {
                        form.Freeze(false);
                        // Item and items are released here; the form itself is released only in
                        // the outer finally.
                        Memory.ReleaseComObject(item, items);
                    }
                }





                // This block follows the same pattern as the create-QC-test block but triggers the
                // HidOQTTbx picker, and it does not click item "11" first.
                if (menuEvent.MenuUID == "DORBEFEN_MOR_OpenQCTest")
                {
                    form.Freeze(true);
                    var QCTUID = form.ActiveItem;
                    try
                    {
                        if (ConnectionHolder.Application.Menus.Item("15883").Checked)
                        {
                            Tools.FormTools.ClickPicker(form, "HidOQTTbx");
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short,
                                BoStatusBarMessageType.smt_Warning);
                            SetBubbleEvent(false);
                        }

                        if (ConnectionHolder.Application.Forms.ActiveForm.TypeEx == "DORBEFEN_ManufacOrd")
                        {
                            try
                            {
                                form.ActiveItem = QCTUID;
                            }
                            catch
                            {
                                form.ActiveItem = "1";
                            }
                        }

                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }



                #endregion


                #region QCTO

                // This block follows the same pattern for creating a QC test at operation level,
                // through the HidCQOTbx picker.
                if (menuEvent.MenuUID == "DORBEFEN_MOR_CreateQCTOper")
                {
                    var activeUID = form.ActiveItem;
                    form.Freeze(true);
                    try
                    {
                        if (ConnectionHolder.Application.Menus.Item("15883").Checked)
                        {
                            Tools.FormTools.ClickPicker(form, "HidCQOTbx");
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short,
                                BoStatusBarMessageType.smt_Warning);
                            SetBubbleEvent(false);
                        }

                        if (ConnectionHolder.Application.Forms.ActiveForm.TypeEx == "DORBEFEN_ManufacOrd")
                        {
                            try
                            {
                                form.ActiveItem = activeUID;
                            }
                            catch
                            {
                                form.ActiveItem = "1";
                            }
                        }

                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }




                // This block follows the same pattern for opening an operation-level QC test,
                // through the HidOQOTbx picker.
                if (menuEvent.MenuUID == "DORBEFEN_MOR_OpenQCTestOperation")
                {
                    var activeUID = form.ActiveItem;
                    form.Freeze(true);
                    try
                    {
                        if (ConnectionHolder.Application.Menus.Item("15883").Checked)
                        {
                            Tools.FormTools.ClickPicker(form, "HidOQOTbx");
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short,
                                BoStatusBarMessageType.smt_Warning);
                            SetBubbleEvent(false);
                        }

                        if (ConnectionHolder.Application.Forms.ActiveForm.TypeEx == "DORBEFEN_ManufacOrd")
                        {
                            try
                            {
                                form.ActiveItem = activeUID;
                            }
                            catch
                            {
                                form.ActiveItem = "1";
                            }
                        }

                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

                #endregion




                # region ITEM EXPLODE

                // Item eXplode Menus
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_MOR_ITEMeXPLODE"))
                {
                    // Any menu ID starting with the item-explode prefix goes here. The full event
                    // is passed on, so ExplodeItem can read whatever follows the prefix.
                    ExplodeItem(menuEvent);
                }


                #endregion

                #region ACTIVITY LOG


                // The activity menus pass only the current form; the helpers read what they need
                // from it.
                if (menuEvent.MenuUID.Equals("DORBEFEN_MORAddActVty"))
                {
                    CreateActivity(menuEvent.CurrentForm);
                }

                if (menuEvent.MenuUID.Equals("DORBEFEN_MORActRpt"))
                {
                    OpenActivityReport(menuEvent.CurrentForm);
                }

                #endregion

                #region AVALIABLE TO PROMISE

                // This block opens the client's planned production screen for the order's item.
                // Each step clicks something and then reads Forms.ActiveForm again, because each
                // click opens the next form, and the order of steps must be kept.
                if (menuEvent.MenuUID == "DORBEFEN_AvailableToPromise")
                {

                    // Only the "header" part of the order is loaded, because just U_ItemCode and
                    // U_Revision are read.
                    IManufacturingOrder udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    (udo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm, "header");


                    string itemCode = udo.U_ItemCode;
                    string revision = udo.U_Revision;

                    // After menu "1763" is activated, the newly opened form is the active one. Its
                    // items "9" and "11" both receive the item code, and item "1" is then clicked.
                    ConnectionHolder.Application.Menus.Item("1763").Activate();
                    SAPbouiCOM.Form plannedProductionForm = ConnectionHolder.Application.Forms.ActiveForm;
                    (plannedProductionForm.Items.Item("9").Specific as SAPbouiCOM.EditText).Value = itemCode;
                    (plannedProductionForm.Items.Item("11").Specific as SAPbouiCOM.EditText).Value = itemCode;
                    plannedProductionForm.Items.Item("1").Click();
                    // This freezes the first form opened by menu "1763"; the variable still points
                    // at it after the click has opened the next form.
                    plannedProductionForm.Freeze(true);


                    // The form active after clicking item "1" is taken as the next screen. Its
                    // combo "10000053" is set to value "7", and the first cell of column "1" in
                    // matrix "6" is double-clicked.
                    Form AvailableToPromise = ConnectionHolder.Application.Forms.ActiveForm;
                    AvailableToPromise.Freeze(true);
                    ((AvailableToPromise.Items.Item("10000053").Specific as ComboBox)).Select("7");




                    ((AvailableToPromise.Items.Item("6").Specific as Matrix).Columns.Item("1").Cells.Item(1)).Click(BoCellClickType.ct_Double);
                    // The double-click opens a third form. The order's revision is stored under
                    // that form's UniqueID in FormDataHolder, so code handling that form can find
                    // it by its own ID.
                    Form currentActiveForm = ConnectionHolder.Application.Forms.ActiveForm;
                    FormDataHolder.SetResource(currentActiveForm.UniqueID, "revision", revision);
                    currentActiveForm.Freeze(true);

                    // On this last form item "9" is hidden, and ControlReplaceManager.Load runs
                    // while it is frozen. The three forms are then unfrozen in the order they were
                    // frozen.
                    currentActiveForm.Items.Item("9").Visible = false;
                    ControlReplaceManager.Load(currentActiveForm);
                    plannedProductionForm.Freeze(false);
                    AvailableToPromise.Freeze(false);
                    currentActiveForm.Freeze(false);
                }

                #endregion

                #region OPERATION BIND

                // This opens the operation binding form for the order loaded from the current
                // form, with true as the second LoadFromForm argument.
                if (menuEvent.MenuUID == "DORBEFEN_MOR_OPRBindOpen")
                {
                    IManufacturingOrder manOrd = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    (manOrd as UIUDOBean).LoadFromForm(menuEvent.CurrentForm, true);
                    // The child form is loaded before the try, so the finally only unfreezes a
                    // form that already exists.
                    Form MORBind = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MorOperDet").LoadForm();

                    try
                    {
                        MORBind.Freeze(true);
                        // The forms are linked both ways: the parent's "ChildForm" holds the
                        // child's UniqueID, and the child's "FatherUID" holds the parent's
                        // UniqueID.
                        menuEvent.CurrentForm.DataSources.UserDataSources.Item("ChildForm").Value = MORBind.UniqueID;
                        MORBind.DataSources.UserDataSources.Item("FatherUID").Value = menuEvent.CurrentForm.UniqueID;

                        // The order object is stored under the child's UniqueID before the
                        // operations are loaded into the child's data table and combo box. Those
                        // two loads use the concrete ManufacturingOrder class, not the interface.
                        FormDataHolder.SetResource(MORBind.UniqueID, "udo", manOrd);
                        (manOrd as ManufacturingOrderDocument).LoadOperationsToDataTable(MORBind);
                        (manOrd as ManufacturingOrderDocument).LoadOperationsToComboBox(MORBind);
                    }
                    finally
                    {

                        MORBind.Freeze(false);

                    }
                }

                #endregion


                #region New Operation Rel


                // The menu ID carries an operation index after "_MOROPERReL". For example,
                // "_MOROPERReL3" parses to 3 and selects Childs["Operation"].Childs[3]. If the
                // suffix does not parse, int.TryParse sets res to 0, not the initial 1.
                if (menuEvent.MenuUID.StartsWith("_MOROPERReL"))
                {


                    try
                    {
                        form.Freeze(true);
                        // Create relations form
                        IManufacturingOrder manOrd = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                        // The relation manager gets the order, the chosen operation, the order's
                        // relation holder and both form IDs. These are all set before Initialize
                        // is called on the newly loaded relation form.
                        RoutingOperationRelationManager mngr = new RoutingOperationRelationManager();
                        (manOrd as UIUDOBean).LoadFromForm(menuEvent.CurrentForm, true);


                        // Replace removes every occurrence of the prefix text, not only the
                        // leading one.
                        string edited = menuEvent.MenuUID.Replace("_MOROPERReL", "");
                        int res = 1;
                        int.TryParse(edited, out res);




                        IBaseOperationRelation operation = (manOrd as UDOBean).Childs["Operation"].Childs[res] as IBaseOperationRelation;
                        mngr.UDO = manOrd as UDOBean;
                        mngr.Operation = operation;
                        mngr.RelationHolder = manOrd.RoutingOperationRelations as IRoutingOperationRelationsHelper;
                        Form xmlRelForm = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MOR_OPR_REL").LoadForm();
                        mngr.ParentForm = form.UniqueID;
                        mngr.U_FormUID = xmlRelForm.UniqueID;
                        mngr.Initialize(xmlRelForm);

                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }


                #endregion



                #region MaterialsShortage


                // Whatever follows the materials shortage prefix in the menu ID is written into
                // the new form's "FatherUID".
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_MOR_MATERIALS_SHORTAGE"))
                {
                    string edited = menuEvent.MenuUID.Replace("DORBEFEN_MOR_MATERIALS_SHORTAGE", string.Empty);
                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    (udo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                    // ItemCode and udo are static members, so they are set before LoadForm so that
                    // the shortage form can read them while loading. Each later opening overwrites
                    // them.
                    MaterialsShortageForm.ItemCode = udo.U_ItemCode;
                    MaterialsShortageForm.udo = udo;
                    var AssRLForm = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("MaterialsShortage").LoadForm();
                    AssRLForm.DataSources.UserDataSources.Item("FatherUID").Value = edited;
                    // The shortage form's UniqueID is kept in the order form's "msFormUid", so the
                    // order form can find that child form later.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("msFormUid").Value = AssRLForm.UniqueID;
                }



                #endregion

                #region purchase order for subcontracting

                if (menuEvent.MenuUID == "SubCntrCrtPO")
                {

                    // Creating the subcontracting purchase order or purchase request is left
                    // entirely to the helper, which receives the whole event.
                    CreatePurchaseOrderForService(menuEvent);

                }

                #endregion

                #region purchase request for subcontracting

                if (menuEvent.MenuUID == "SubCntrCrtPR")
                {
                    CreatePurchaseRequestForService(menuEvent);

                }

                #endregion


                #region Calculate Times


                // Operation times are recalculated only when U_RequiredDate differs from
                // DateTime.MinValue; otherwise a warning asks for the required date. A null value
                // is not equal to MinValue, so it also leads to the recalculation.
                if (menuEvent.MenuUID == "DORBEFEN_ReclcOperations")
                {
                    IManufacturingOrder manOrd = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    (manOrd as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                    DateTime? requireDate = manOrd.U_RequiredDate;
                    if (requireDate != DateTime.MinValue)
                    {
                        CrealculateOperaitionTimes(menuEvent.CurrentForm);
                    }
                    else
                    {
                        ConnectionHolder.Application.StatusBar.SetSystemMessage(Translation.GetTranslatedMessage(
                            "DORBEFEN_RequiredTimeIsNeeded"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                    }
                }

                #endregion

                #region Remove SO

                // This block removes the selected rows of the SalesOrd matrix. The matrix is
                // 1-based while the indexes kept are 0-based. For example, if rows 2 and 4 are
                // selected, the list holds 1 and 3, and position 3 is deleted before position 1.
                if (menuEvent.MenuUID == "del|DORBEFEN_ManufacOrd|SalesOrd|@DORBEFEN_MOR6")
                {
                    var matrix = menuEvent.CurrentForm.Items.Item("SalesOrd").Specific as Matrix;
                    var selectedRows = new List<int>();
                    for (int r = 0; r < matrix.RowCount; r++)
                    {
                        if (matrix.IsRowSelected(r + 1))
                        {
                            selectedRows.Add(r);
                        }
                    }
                    for (int k = selectedRows.Count - 1; k >= 0; k--)
                    {
                        int i = selectedRows[k];
                        {
                            IManufacturingOrder udo =
                                Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                            (udo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                            // When the order has exactly one sales order line, an extra line is
                            // added first. After deleting one line the collection then still holds
                            // a single line.
                            if (udo.SalesOrders.Count == 1)
                            {
                                udo.SalesOrders.Add();
                            }
                            // Each loop pass reloads the order from the form as already changed;
                            // rows are removed from the last selected down, so earlier indexes stay valid.
                            udo.SalesOrders.DelRowAtPos(i);
                            (udo as UIUDOBean).LoadToForm(menuEvent.CurrentForm);
                            // After the change is written back to the form, OK mode is switched to
                            // update mode so the removal can be saved.
                            if (menuEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                            {
                                menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                }

                #endregion


                #region DUPLICATE

                // This block turns the displayed order into a new, unsaved copy. Data tables are
                // saved and the order read, the form is put in add mode with the Planned status
                // layout, and the cloned order is written back. Series and number are then reset
                // the same way as for menu "1282".
                if (menuEvent.MenuUID == "morCopyMn")
                {

                    menuEvent.CurrentForm.Freeze(true);
                    try
                    {
                    IManufacturingOrder manufacturingOrder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;

                    // The data tables are saved before LoadFromForm reads the order, and both
                    // calls pass true.
                    ManufacturingOrderEventHandler.SaveAllDataTables(menuEvent.CurrentForm, true);
                    (manufacturingOrder as UIUDOBean).LoadFromForm(menuEvent.CurrentForm, true);
                    // Add mode is set before the cloned order is loaded back, so the copy becomes
                    // a new document on the form instead of changing the one that was displayed.
                    menuEvent.CurrentForm.Mode = BoFormMode.fm_ADD_MODE;
                    ManufacturingOrderDocument.UISetFormByStatus(form, ManufacturingOrderStatus.Planned);

                    manufacturingOrder.Clone();

                    (manufacturingOrder as UIUDOBean).LoadToFormWithDuplicate(menuEvent.CurrentForm);

                    var items = form.Items;
                    var item = items.Item("Series");
                    var combo = item.Specific as ComboBox;

                    int defNum = 0;
                    int defSeries = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), "DORBEFEN_ManufacOrd", ref defNum);

                    var dataSources = form.DataSources;
                    var dbDataSources = dataSources.DBDataSources;
                    var dbDataSource = dbDataSources.Item("@DORBEFEN_OMOR");
                    // The inner finally releases all six COM references taken for the series
                    // reset, even if loading the series or setting the values throws.
                    try
                    {
                        combo.ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
                        dbDataSource.SetValue("Series", 0, defSeries.ToString());
                        dbDataSource.SetValue("DocNum", 0, defNum.ToString());
                    }
                    finally
                    {
                        Memory.ReleaseComObject(dbDataSource, dbDataSources, dataSources, combo, item, items);

                    }
                    }
                    finally
                    {
                        menuEvent.CurrentForm.Freeze(false);
                    }

                }
                #endregion
                
                #region Time Register



                // From here an if/else-if chain links time recording, the subcontracting material
                // report, semi-product orders and the operation time tree, so at most one of these
                // runs per click.
                if (menuEvent.MenuUID == "DORBEFEN_M_TIMEREC")
                {
                    CreateTimeReocrding(menuEvent.CurrentForm);
                }
                else if (menuEvent.MenuUID == "DORBEFEN_M_TR_RSC")
                {

                    CreateTimeRecordingResource(menuEvent.CurrentForm);
                }
                else if (menuEvent.MenuUID == "DORBEFEN_M_TR_OPR")
                {
                    CreateTimeRecordingOper(menuEvent.CurrentForm);
                }
                #endregion

                #region SUBCONTRACTING MATERIAL REPORT
                else if (menuEvent.MenuUID == "SubCntrMatReports")
                {
                    // DocEntry is passed to the report form through a static property that is set
                    // before the form is loaded.
                    IManufacturingOrder manufacturingOrder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    (manufacturingOrder as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                    SubcontractingMaterialReportForm.DocEntry = manufacturingOrder.DocEntry;
                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_SUBCMRpt").LoadForm();
                }
                #endregion
                #region Semiproduct MOR


                else if (menuEvent.MenuUID == "DORBEFEN_MOR_SemiProducts")
                {


                    // The whole order, as currently shown on the form, is passed to CreateSemiMor
                    // together with the form.
                    IManufacturingOrder udo =
                        Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
                    (udo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                    CreateSemiMor(udo, menuEvent.CurrentForm);
                }

                #endregion


                #region Recalculate Operation Time Tree


                else if (menuEvent.MenuUID == "DORBEFEN_ReclcTree")
                {
                    CalculateOperationTimesTree(menuEvent.CurrentForm);
                }
                #endregion

                // Only the report and inventory blocks below are covered by these catches. A
                // COMException is shown and swallowed. Any other exception is rethrown with the
                // message from at most two levels down its inner exceptions, and the original is
                // kept as the inner exception.
                try
                {
                    #region ManufacturingActualTaskProgressReport

                    if (menuEvent.MenuUID == "DORBEFEN_MORATReport")
                    {
                        // DocEntry is read as text from row 0 of the form's first DB data source
                        // and converted with Convert.ToInt32. An empty or non-numeric value throws
                        // and ends up in the general catch.
                        ManufacturingActualTaskProgressReportForm.DocEntry = Convert.ToInt32(menuEvent.CurrentForm.DataSources.DBDataSources.Item(0).GetValue("DocEntry", 0));

                        CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MORATRpt").LoadForm();

                    }

                    #endregion


                    #region ManufacturingTimeBookingReport

                    if (menuEvent.MenuUID == "DORBEFEN_MORTRRpt")
                    {
                        ManufacturingTimeBookingReportForm.DocEntry = Convert.ToInt32(menuEvent.CurrentForm.DataSources.DBDataSources.Item(0).GetValue("DocEntry", 0));

                        CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MORTimeRep").LoadForm();

                    }

                    #endregion

                    #region ManufacturingQTRRegistration

                    if (menuEvent.MenuUID == "DORBEFEN_MORQTRRpt")
                    {

                        // RowNr is a static row index recorded by the context menu initializer. It
                        // selects the row of the OprRscGrdDT data table that supplies line number,
                        // operation and resource, and the codes are trimmed before use.
                        var row = ManufacturingOrderContextMenuInitializer.RowNr;
                        var data = form.DataSources.DataTables.Item("OprRscGrdDT");
                        var docentry = Convert.ToInt32(form.DataSources.DBDataSources.Item(0).GetValue("DocEntry", 0));
                        int linenum = Convert.ToInt32(data.GetValue("U_LineNum", row));
                        string opercode = data.GetValue("U_OprCode", row).Trim();
                        string rscCode = data.GetValue("U_RscCode", row).Trim();
                        // All four values are static, so they are set before LoadForm so that the
                        // registration form can read them while loading.
                        ManufacturingTimeQuantityRegistrationForm.DocEntry = docentry;
                        ManufacturingTimeQuantityRegistrationForm.LineNum = linenum;
                        ManufacturingTimeQuantityRegistrationForm.OperationCode = opercode;
                        ManufacturingTimeQuantityRegistrationForm.ResourceCode = rscCode;

                        CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_TQR").LoadForm();
                    }

                    #endregion

                    #region Produciton and Subcontracting As Inventory Generetad Exits

                    if (menuEvent.MenuUID == "DORBEFEN_forProd")
                    {
                        CreateInventoryGenExit(menuEvent.CurrentForm);
                    }

                    #endregion


                    #region SubcontractingReport

                    if (menuEvent.MenuUID == "SubCntrReports")
                    {
                        SubcontractingProcurmentReportForm.DocEntry = Convert.ToInt32(menuEvent.CurrentForm.DataSources.DBDataSources.Item(0).GetValue("DocEntry", 0));
                        CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_SUBCRpt").LoadForm();
                    }
                    #endregion



                    #region Production as Inventory Gereretad Entries

                    if (menuEvent.MenuUID == "DORBEFEN_fromProd")
                    {
                        // The same form object is passed as both arguments.
                        CreaeInventoryGenEntry(menuEvent.CurrentForm, menuEvent.CurrentForm);
                    }
                    #endregion


                    #region Production and Subcontracting As Inventory Generetad Exits For Rework

                    if (menuEvent.MenuUID == "DORBEFEN_forProdRwrk")
                    {
                        CreateInventoryGenExitRework(menuEvent.CurrentForm);
                    }

                    #endregion


                    #region Production as Inventory Gereretad Entries Whole

                    if (menuEvent.MenuUID == "DORBEFEN_fromProdAll")
                    {
                        CreateInventoryGenAntryAll(menuEvent.CurrentForm);
                    }
                    #endregion

                    #region Create Coproducts



                    if (menuEvent.MenuUID == "DORBEFEN_fromProdCoproduct")
                    {

                        CreateInventoryGenEntryCoproducts(menuEvent.CurrentForm, menuEvent.CurrentForm);
                    }

                    #endregion


                    #region Create Scrapss



                    if (menuEvent.MenuUID == "DORBEFEN_fromProdScrap")
                    {

                        CreateInventoryGenEntryScrpas(menuEvent.CurrentForm);
                    }

                    #endregion

                    #region Inventory adjustments


                    // The order is first read from the form only to get its DocEntry. It is then
                    // created again and loaded by GetByKey, so the adjustment works on the stored
                    // document rather than on unsaved form edits.
                    if (menuEvent.MenuUID.Equals("DORBEFEN_InvAdj"))
                    {
                        var row = RightClickMenuInfo.Instance.Row;
                        manufacturingOrderUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
                        (manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                        int docEntry = manufacturingOrderUdo.DocEntry;
                        manufacturingOrderUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
                        manufacturingOrderUdo.GetByKey(docEntry.ToString());
                        // The right-clicked row is passed to SetDocumentsLine before the Documents
                        // fields are read, so item, operation and type come from that row.
                        SetDocumentsLine(row);

                        var itemCode = manufacturingOrderUdo.Documents.U_ItemCode;
                        var operEntry = manufacturingOrderUdo.Documents.U_OperEntry;
                        var operLine = manufacturingOrderUdo.Documents.U_OperLine;
                        var docType = manufacturingOrderUdo.Documents.U_OperType;

                        ICreateAdjustment action = Factory.UdoFactoryClass.CreateAction(string.Empty, ActionType.CreateAdjustment);
                        action.ManufacturingOrder = manufacturingOrderUdo;
                        action.ItemCode = itemCode;
                        action.OperEntry = operEntry;
                        action.OperLine = operLine;




                        // A type of "59" selects ByReceipt and "60" selects ByIssue. For any other
                        // value AdjustmentType is left as the newly created action holds it.
                        if (docType == "59")
                        {
                            action.AdjustmentType = AdjustmentEnums.AdjustmentType.ByReceipt;

                        }
                        else if (docType == "60")
                        {
                            action.AdjustmentType = AdjustmentEnums.AdjustmentType.ByIssue;

                        }

                        object reference;
                        // On success the order form is opened again by DocEntry; on failure a
                        // translated error is shown. The reference returned by DoAction is not
                        // used.
                        if (action.DoAction(out reference))
                        {
                            FormOpener.OpenDocumentForm(menuEvent.CurrentForm, manufacturingOrderUdo.DocEntry.ToString(), ObjectTypes.ManufacturingOrder);
                        }
                        else
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_MANUFACTURING_ORDER_ADJUSTMENTS_PROCEED");
                        }

                    }
                    #endregion



                    #region OperationsBindce Issues

                    // The header menu hands the order's single DocEntry to the issue selector as a
                    // one-element array.
                    if (menuEvent.MenuUID.Equals("DORBEFEN_MOROprHead"))
                    {
                        manufacturingOrderUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
                        (manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                        int docEntry = manufacturingOrderUdo.DocEntry;
                        OpenOperationsIssueSelector(new[] { docEntry }, menuEvent);
                    }


                    // The suffix is a 1-based operation position. For example,
                    // "DORBEFEN_MOROprRow2" parses to 2 and selects line index 1, whose U_LineNum
                    // is passed on. An unparsable suffix gives res 0 and an index of -1.
                    if (menuEvent.MenuUID.StartsWith("DORBEFEN_MOROprRow"))
                    {
                        manufacturingOrderUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
                        (manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                        var edited = menuEvent.MenuUID.Replace("DORBEFEN_MOROprRow", "");
                        int res = 1;
                        int.TryParse(edited, out res);
                        manufacturingOrderUdo.RoutingOperations.SetCurrentLine(res - 1);
                        int lineNum = manufacturingOrderUdo.RoutingOperations.U_LineNum;
                        ManufacturingOrderEventHandler.CreateOperationsIssue(manufacturingOrderUdo.DocEntry, new[] { lineNum }, manufacturingOrderUdo, menuEvent.CurrentForm);
                    }


                    #endregion


                    #region Operation Receipt Menu

                    #region Operation Receipt Row


                    // This works like the issue row menu: the 1-based suffix selects the routing
                    // line, and its U_LineNum is used to create the operation receipt.
                    if (menuEvent.MenuUID.StartsWith("DORBEFEN_MORRcptOprRow"))
                    {
                        manufacturingOrderUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
                        (manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                        var edited = menuEvent.MenuUID.Replace("DORBEFEN_MORRcptOprRow", "");
                        int res = 1;
                        int.TryParse(edited, out res);
                        manufacturingOrderUdo.RoutingOperations.SetCurrentLine(res - 1);
                        int lineNum = manufacturingOrderUdo.RoutingOperations.U_LineNum;
                        ManufacturingOrderEventHandler.CreateOperationsReceipt(manufacturingOrderUdo.DocEntry, new[] { lineNum }, manufacturingOrderUdo, menuEvent.CurrentForm);
                    }


                    #endregion



                    #region Header
                    // The receipt header menu opens the receipt selector with the order's single
                    // DocEntry.
                    if (menuEvent.MenuUID.Equals("DORBEFEN_MORRcptOprHead"))
                    {
                        manufacturingOrderUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
                        (manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                        int docEntry = manufacturingOrderUdo.DocEntry;
                        OpenOperationsReceiptSelector(new[] { docEntry }, menuEvent);
                    }

                    #endregion



                    #endregion

                }
                catch (COMException e)
                {
                    ExceptionHandler.DisplayException(e.Message, e, false);
                }
                catch (Exception e)
                {
                    // The message comes from the deepest exception up to two levels down. For
                    // example, an exception whose inner exception itself has an inner exception
                    // gives that second inner exception's message.
                    var message = string.Empty;

                    if (e.InnerException == null)
                    {
                        message = e.Message;
                    }
                    else if (e.InnerException.InnerException == null)
                    {
                        message = e.InnerException.Message;
                    }
                    else
                    {
                        message = e.InnerException.InnerException.Message;
                    }
                    throw new Exception(message, e);
                }
            }
            finally
            {
                // This release runs after every branch, including when an exception is rethrown
                // above.
                Memory.ReleaseComObject(form);
            }
        }
    }
}
