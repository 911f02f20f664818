/*
 * Reacts to a menu command on the manufacturing order form, choosing its work by the menu UID in
 * the PMenuEvent. The checks do not exclude one another: the add-mode series reset and the
 * relation map come first, then matrix row add or delete, then InvokeUIActions, the switch and a
 * run of if blocks, so a UID is compared again at each step. Most branches build an empty
 * manufacturing order UDO through UdoFactoryClass, fill it from the current form with
 * LoadFromForm, and pass it or its DocEntry to a helper, an action or another form. Target forms
 * get their input from static properties or FormDataHolder resources set around LoadForm, and
 * parent and child forms store each other's UniqueID in user data sources. The current form is
 * released as a COM object in the final block once handling from the outer try onward ends.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.Core.UI.Events.SAP.Main;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Events.Base;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Forms.Custom.MaterialsShortage;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationRelationPert;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationsConsumption;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingActualTaskProgressReport;
using CylaLia.ProcessForce.UI.Forms.Custom.SubcontractingMaterialReport;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeBookingReport;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeQuantityRegistration;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeRecording;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder.ManufacturingOrderProductScheduling;
using CylaLia.ProcessForce.UI.Forms.Custom.SubcontractingProcurmentReport;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Actions;
using CylaLia.ProcessForce.API.Actions.CreateAdjustment;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    using ManufacturingOrder = CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder;

    partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {       
        /// <summary>
        /// BubbleEvent is not read here; the QC test branches cancel through SetBubbleEvent(false)
        /// instead. A UID handled by an early block is still tested by every later comparison
        /// reached, which it does not match.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            

            // This reference is used by most branches and is released once, in the outer finally,
            // so branches do not release it themselves.
            Form form = menuEvent.CurrentForm;
            // Prepares the form for a new document: the series combo box gets the series valid in
            // add mode, the default series and its next number go to row 0 of the header data
            // source, and then the form's data tables are emptied.
            if (menuEvent.MenuUID == "1282")
            {
                // Freezing holds back redraw while several values change; the finally block
                // unfreezes the form even when loading series or reading the default fails.
                form.Freeze(true);

                try
                {
                    (menuEvent.CurrentForm.Items.Item("Series").Specific as ComboBox).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);

                    int docNum = 0;
                    // The default series is the return value and its next document number comes
                    // back through the ref argument; both are written as text because SetValue
                    // takes strings.
                    int series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), "DORBEFEN_ManufacOrd", ref docNum);
                    var dataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
                    dataSource.SetValue("Series", 0, series.ToString());
                    dataSource.SetValue("DocNum", 0, docNum.ToString());

                    // The data tables are emptied through the shared event handler after the
                    // header values are set, so the form starts without rows from the document
                    // shown before.
                    ManufacturingOrderEventHandler.ClearAllDataTables(form);

                }
                finally
                {
                    form.Freeze(false);
                }

            }
                if (menuEvent.MenuUID == ManufacturingOrderContextMenuInitializer.ShowMRPRelationMap)
                {
                    form.Freeze(true);

                    try
                    {
                        // The UDO starts empty and is filled from the form, so the DocEntry sent
                        // as docKey is the one the form currently holds.
                        var manufacturingOrder = (UdoFactoryClass.CreateDocument(string.Empty,
                            ObjectTypes.ManufacturingOrder) as IManufacturingOrder);
                        (manufacturingOrder as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

                        string formUID = "DORBEFEN_PPF_MAP";
                        Dictionary<string, string> filter = new Dictionary<string, string>
                    {
                        {"recCode", string.Empty}, {"scenarioCode", string.Empty}, {"docType", "DORBEFEN_ManufacOrd"}, {"docKey", manufacturingOrder.DocEntry.ToString()},
                        {"docLineNum", "0"}, {"includeUnrealizedRecommendations", "false"}, {"runId", string.Empty }
                    };
                        // The form is unfrozen in the finally block whether or not opening the
                        // plugin form succeeds.
                        FormOpener.OpenAppEnginePluginForm(formUID, filter);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

           
            try
            {
                try
                {
                    // The row step runs for each menu event that reaches this point, before the
                    // menu UID switch; a UDOException from Add or Delete is shown on the status
                    // bar and handling goes on with InvokeUIActions.
                    if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                        MatrixContextMenuManager.ContextMenuEventType.Add)
                    {
                        // Add on the SalesOrd matrix only disposes the menu. Sales order rows are
                        // removed by the "del|DORBEFEN_ManufacOrd|SalesOrd|@DORBEFEN_MOR6" case below.
                        if (MatrixContextMenuManager.GetMatrixUid(menuEvent) != "SalesOrd")
                        {
                            // A fresh UDO is handed to AddRow, and after the row is added the
                            // revision controls are switched on or off according to that UDO's
                            // U_Status.
                            IManufacturingOrder manufacturingOrder =
                                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);

                            MatrixContextMenuManager.AddRow(menuEvent, manufacturingOrder);
                            (manufacturingOrder as IUIManufacturingOrder)
                                .EnableDisableRevisions(menuEvent.CurrentForm, manufacturingOrder.U_Status, false);
                        }
                        // The context menu is disposed after Add on every matrix, including
                        // SalesOrd where no row is added.
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    }
                    else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                             MatrixContextMenuManager.ContextMenuEventType.Delete)
                    {
                        // Delete gets its own fresh UDO; the menu is disposed only after DeleteRow
                        // returns, so a UDOException from DeleteRow skips the dispose.
                        MatrixContextMenuManager.DeleteRow(menuEvent,
                            UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as
                                IManufacturingOrder);
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    }
                }
                catch (UDOException ex)
                {
                    // Only UDOException is caught here; any other exception leaves the outer try
                    // and skips the rest of the handling, while the form is still released.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                // Runs after the row step for any menu UID that got this far, whether or not a row
                // was added or deleted.
                InvokeUIActions(menuEvent);
                switch (menuEvent.MenuUID)
                {
                    //Routing Operation Relations
                    case "DORBEFEN_OpOperRel":
                        form.Freeze(true);
                        try
                        {
                        // A licence failure is reported on the status bar. Any other exception in
                        // this branch is shown as a warning, and the form is still unfrozen.
                        var manufacturingOrder = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                        (manufacturingOrder as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                        // The target form is loaded first because InitializePertChartOperations
                        // receives that loaded form together with the order read from the current
                        // form.
                        var targetForm = FormDispatcher.Dispatch("DORBEFEN_OpRlPrt").LoadForm(null);
                        var userdsources = targetForm.DataSources.UserDataSources;
                        OperationRelationPertForm.InitializePertChartOperations(targetForm, manufacturingOrder);

                        }
                        catch (NoLicenceException ex)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        catch (Exception ex)
                        {
                            CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;

                    // The QC test branches share one pattern: remember the active item, click a
                    // hidden picker item only when menu 15883 is checked, otherwise warn and
                    // cancel, then put focus back.
                    case "DORBEFEN_MOR_OpenQCTestMOR":
                        #region Open Test
                        form.Freeze(true);
                        // Captured before the picker click so focus can be returned to it
                        // afterwards.
                        var activeItem0 = form.ActiveItem;
                        try
                        {
                            // Without menu 15883 checked no picker is clicked; the user gets a
                            // translated warning and SetBubbleEvent(false) cancels the event.
                            if (ConnectionHolder.Application.Menus.Item("15883").Checked == true)
                            {
                                CylaLia.ProcessForce.Tools.FormTools.ClickPicker(form, "HidOQMTbx");
                            }
                            else
                            {
                                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                                SetBubbleEvent(false);
                            }
                            // Focus is restored only when the active form is still a manufacturing
                            // order form; if the picker left another form active, that form keeps
                            // focus.
                            if (ConnectionHolder.Application.Forms.ActiveForm.TypeEx == "DORBEFEN_ManufacOrd")
                            {
                                try
                                {
                                    // If restoring the remembered item throws, the exception is
                                    // swallowed and focus goes to item "1" instead.
                                    form.ActiveItem = activeItem0;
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
                        #endregion
                        break;
                    // Unlike the other QC test branches, this one reads Items and item "11" before
                    // freezing and releases both COM objects in its finally block.
                    case "DORBEFEN_MOR_CreateQCT":

                        Items items1 = form.Items;
                        var activeItem1 = form.ActiveItem;

                        form.Freeze(true);
                        Item item = items1.Item("11");
                        try
                        {
                            // When focus was on HidOQTTbx, the picker item of the Open QC test
                            // branch, item "11" is clicked before the create picker runs.
                            if (activeItem1 == "HidOQTTbx")
                            {
                                item.Click();
                            }
                            #region Create Test
                            if (ConnectionHolder.Application.Menus.Item("15883").Checked == true)
                            {
                                CylaLia.ProcessForce.Tools.FormTools.ClickPicker(form, "HidCQTTbx");
                            }
                            else
                            {
                                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                                SetBubbleEvent(false);
                            }
                            if (ConnectionHolder.Application.Forms.ActiveForm.TypeEx == "DORBEFEN_ManufacOrd")
                            {
                                try
                                {
                                    form.ActiveItem = activeItem1;
                                }
                                catch
                                {

                                    form.ActiveItem = "1";

                                }
                            }

                        }

                    

                           
                            #endregion
                        finally
                        {
                            form.Freeze(false);
                            // Both wrappers are released only here; they are read before the try,
                            // so a failure while reading them leaves nothing to release.
                            Memory.ReleaseComObject(item, items1);
                        }
                        break;
                    // Same flow as the order-level open test branch above, using the picker item
                    // HidOQTTbx.
                    case "DORBEFEN_MOR_OpenQCTest":
                        form.Freeze(true);
                        var activeItem2 = form.ActiveItem;

                        try
                        {
                            #region Open Test
                            if (ConnectionHolder.Application.Menus.Item("15883").Checked == true)
                            {
                                CylaLia.ProcessForce.Tools.FormTools.ClickPicker(form, "HidOQTTbx");
                            }
                            else
                            {
                                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                                SetBubbleEvent(false);
                            }
                            if (ConnectionHolder.Application.Forms.ActiveForm.TypeEx == "DORBEFEN_ManufacOrd")
                            {
                                try
                                {
                                    form.ActiveItem = activeItem2;
                                }
                                catch
                                {

                                    form.ActiveItem = "1";

                                }
                            }

                        }

                      
                            
                            #endregion
                        finally
                        {
                            form.Freeze(false);


                        }
                        break;

                    // Operation-level create test; the picker item is HidCQOTbx and the rest
                    // matches the other QC test branches.
                    case "DORBEFEN_MOR_CreateQCTOper":
                        var activeItem3 = form.ActiveItem;

                        form.Freeze(true);
                        try
                        {
                            #region Create Test
                            if (ConnectionHolder.Application.Menus.Item("15883").Checked == true)
                            {
                                CylaLia.ProcessForce.Tools.FormTools.ClickPicker(form, "HidCQOTbx");
                            }
                            else
                            {
                                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                                SetBubbleEvent(false);
                            }
                            if (ConnectionHolder.Application.Forms.ActiveForm.TypeEx == "DORBEFEN_ManufacOrd")
                            {
                                try
                                {
                                    form.ActiveItem = activeItem3;
                                }
                                catch
                                {

                                    form.ActiveItem = "1";

                                }
                            }

                        }

                       
                            
                            #endregion
                        finally
                        {
                            form.Freeze(false);



                        }
                        break;
                    // Operation-level open test through the picker item HidOQOTbx, with the same
                    // focus restore and fallback to item "1".
                    case "DORBEFEN_MOR_OpenQCTestOperation":
                        var activeItem4 = form.ActiveItem;
                        form.Freeze(true);
                        try
                        {
                            #region Open Test
                            if (ConnectionHolder.Application.Menus.Item("15883").Checked == true)
                            {
                                CylaLia.ProcessForce.Tools.FormTools.ClickPicker(form, "HidOQOTbx");
                            }
                            else
                            {
                                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                                SetBubbleEvent(false);
                            }
                            if (ConnectionHolder.Application.Forms.ActiveForm.TypeEx == "DORBEFEN_ManufacOrd")
                            {
                                try
                                {
                                    form.ActiveItem = activeItem4;
                                }
                                catch
                                {

                                    form.ActiveItem = "1";

                                }
                            }

                        }

                     
                            
                            #endregion
                        finally
                        {
                            form.Freeze(false);


                        }
                        break;
                    //RAW MATERIAL
                    case "DORBEFEN_MOR_CreateQCTRawMaterial":
                        var activeItem5 = form.ActiveItem;

                        form.Freeze(true);
                        try
                        {
                            #region Create Test
                            if (ConnectionHolder.Application.Menus.Item("15883").Checked == true)
                            {
                                CylaLia.ProcessForce.Tools.FormTools.ClickPicker(form, "HidCQRTbx");
                            }
                            else
                            {
                                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                                SetBubbleEvent(false);
                            }
                            if (ConnectionHolder.Application.Forms.ActiveForm.TypeEx == "DORBEFEN_ManufacOrd")
                            {
                                try
                                {
                                    form.ActiveItem = activeItem5;
                                }
                                catch
                                {

                                    form.ActiveItem = "1";

                                }
                            }

                        }

                     
                            
                            #endregion
                        finally
                        {
                            form.Freeze(false);


                        }
                        break;
                    // Raw material open test through the picker item HidOQRTbx.
                    case "DORBEFEN_MOR_OpenQCTestRawMaterial":
                        var activeItem6 = form.ActiveItem;
                        form.Freeze(true);
                        try
                        {
                            #region Open Test
                            if (ConnectionHolder.Application.Menus.Item("15883").Checked == true)
                            {
                                CylaLia.ProcessForce.Tools.FormTools.ClickPicker(form, "HidOQRTbx");
                            }
                            else
                            {
                                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                                SetBubbleEvent(false);
                            }
                            if (ConnectionHolder.Application.Forms.ActiveForm.TypeEx == "DORBEFEN_ManufacOrd")
                            {
                                try
                                {
                                    form.ActiveItem = activeItem6;
                                }
                                catch
                                {

                                    form.ActiveItem = "1";

                                }
                            }

                        }

                        
                            #endregion
                        finally
                        {
                            form.Freeze(false);


                        }
                        break;
                    //ADD ACTIVity
                    case "DORBEFEN_MORAddActVty":
                        CreateActivity(menuEvent.CurrentForm);
                        break;
                    case "DORBEFEN_MORActRpt":
                        OpenActivityReport(menuEvent.CurrentForm);
                        break;
                    // Drives standard forms one after another: each activation or click is
                    // expected to leave the next form active, so ActiveForm is read again after
                    // every step.
                    case "DORBEFEN_AvailableToPromise":
                        var manufacturingOrder01 = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;

                        (manufacturingOrder01 as UIUDOBean).LoadFromForm(menuEvent.CurrentForm, "header");

                        // Only the header is loaded, as the item code and revision are all this
                        // branch uses.
                        string itemCode = manufacturingOrder01.U_ItemCode;
                        string revision = manufacturingOrder01.U_Revision;

                        // The enquiry form is taken as whatever form is active right after menu
                        // 1763 is activated.
                        ConnectionHolder.Application.Menus.Item("1763").Activate();
                        var atpStockEnquiryForm = ConnectionHolder.Application.Forms.ActiveForm;
                        (atpStockEnquiryForm.Items.Item("9").Specific as EditText).Value = itemCode;
                        (atpStockEnquiryForm.Items.Item("11").Specific as EditText).Value = itemCode;
                        // The item code from the order header goes into items 9 and 11 before item
                        // 1 is clicked.
                        atpStockEnquiryForm.Items.Item("1").Click();
                        atpStockEnquiryForm.Freeze(true);
                        // ActiveForm is read again after the click; the form now active is treated
                        // as the one holding combo 10000053 and matrix 6, whose first row in
                        // column 1 is double clicked.
                        var selectAWerhouseForm = ConnectionHolder.Application.Forms.ActiveForm;
                        selectAWerhouseForm.Freeze(true);
                        ((selectAWerhouseForm.Items.Item("10000053").Specific as SAPbouiCOM.ComboBox)).Select("7", BoSearchKey.psk_ByValue);
                        (selectAWerhouseForm.Items.Item("6").Specific as Matrix).Columns.Item("1").Cells.Item(1).Click(BoCellClickType.ct_Double, 0);
                        var warehouseForm = ConnectionHolder.Application.Forms.ActiveForm;
                        // The revision is not written to a control; it is kept as a FormDataHolder
                        // resource under the warehouse form's UniqueID, so code holding that
                        // UniqueID can read it back.
                        FormDataHolder.SetResource(warehouseForm.UniqueID, "revision", revision);
                        warehouseForm.Freeze(true);
                        // Item 9 is hidden and ControlReplaceManager.Load runs while all three
                        // forms are frozen; the three are unfrozen together afterwards.
                        warehouseForm.Items.Item("9").Visible = false;
                        ControlReplaceManager.Load(warehouseForm);
                        atpStockEnquiryForm.Freeze(false);
                        selectAWerhouseForm.Freeze(false);
                        warehouseForm.Freeze(false);

                        break;
                    // Opens the operation details child form and links both ways: the parent
                    // stores the child's UniqueID in ChildForm and the child stores the parent's
                    // in FatherUID.
                    case "DORBEFEN_MOR_OPRBindOpen":
                        var manufacturingOrder02 = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                        (manufacturingOrder02 as UIUDOBean).LoadFromForm(menuEvent.CurrentForm, true);
                        var targetForm01 = FormDispatcher.Dispatch("DORBEFEN_MorOperDet")
                            .LoadForm(null);
                        try
                        {
                            targetForm01.Freeze(true);
                            menuEvent.CurrentForm.DataSources.UserDataSources.Item("ChildForm").Value = targetForm01.UniqueID;
                            targetForm01.DataSources.UserDataSources.Item("FatherUID").Value = menuEvent.CurrentForm.UniqueID;
                            // The loaded UDO is kept as the child's udo resource, and the child's
                            // data table and combo box are filled with operations from it while
                            // the child is frozen.
                            FormDataHolder.SetResource(targetForm01.UniqueID, "udo", manufacturingOrder02);
                            (manufacturingOrder02 as ManufacturingOrder).LoadOperationsToDataTable(targetForm01);
                            (manufacturingOrder02 as ManufacturingOrder).LoadOperationsToComboBox(targetForm01);
                        }
                        finally
                        {
                            targetForm01.Freeze(false);
                        }
                        break;
                    case "SubCntrCrtPO":
                        CreatePurchaseOrderForService(menuEvent);
                        break;
                    case "SubCntrCrtPR":
                        CreatePurchaseRequestForService(menuEvent);
                        break;
                    // Rescheduling needs a required date; DateTime.MinValue is treated here as not
                    // set and gives a warning instead.
                    case "DORBEFEN_ReclcOperations":
                        var manufacturingOrderUDO1 = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                        (manufacturingOrderUDO1 as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                        var planedDate = manufacturingOrderUDO1.U_RequiredDate;

                        if (manufacturingOrderUDO1.U_RequiredDate != DateTime.MinValue)
                        {
                           // Operation times are recalculated only when ValidateResourceBalancing
                           // accepts the order; otherwise a translated error goes to the status
                           // bar.
                           if (ValidateResourceBalancing(manufacturingOrderUDO1))
                                CrealculateOperaitionTimes(menuEvent.CurrentForm);
                            else
                            {
                                ConnectionHolder.Application.StatusBar.SetSystemMessage(Translation.GetTranslatedMessage("DORBEFEN_CantRescheduleRscBalancingError"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                            }
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetSystemMessage(Translation.GetTranslatedMessage("DORBEFEN_RequiredTimeIsNeeded"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                        }
                        break;                      
                    case "del|DORBEFEN_ManufacOrd|SalesOrd|@DORBEFEN_MOR6":
                        Matrix salesOrdersDataTable = menuEvent.CurrentForm.Items
                            .Item("SalesOrd").Specific as Matrix;
                        // Matrix rows are one-based and collection positions are zero-based, so
                        // row i + 1 on screen matches position i in SalesOrders.
                        // The selected rows are taken before any delete and removed from the
                        // last one up, so earlier positions stay valid.
                        foreach (int i in Enumerable.Range(0, salesOrdersDataTable.RowCount).Where(r => salesOrdersDataTable.IsRowSelected(r + 1)).Reverse().ToList())
                            {
                                // Each pass reloads the UDO from the form that the previous pass
                                // wrote back with LoadToForm. Example: five rows with rows 2 and 4
                                // selected give positions 1 and 3, removed as 3 then 1.
                                manufacturingOrderUDO1 = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                                (manufacturingOrderUDO1 as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                                // When only one sales order line exists, a line is added before
                                // the delete, so SalesOrders still holds one line afterwards.
                                if (manufacturingOrderUDO1.SalesOrders.Count == 1)
                                    manufacturingOrderUDO1.SalesOrders.Add();
                                manufacturingOrderUDO1.SalesOrders.DelRowAtPos(i);
                                (manufacturingOrderUDO1 as UIUDOBean).LoadToForm(menuEvent.CurrentForm);

                                // A form in OK mode is moved to update mode so the removal has to
                                // be saved.
                                if (menuEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                                    menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }

                        break;
                    // Copies the order into a new document: data tables are saved, the UDO is read
                    // from the form, the form goes to add mode with planned status settings, the
                    // UDO is cloned and written back, and a new series and number are set.
                    case "morCopyMn":
                        menuEvent.CurrentForm.Freeze(true);
                        try
                        {
                        IManufacturingOrder mor = UdoFactoryClass.CreateDocument(string.Empty,
                            ObjectTypes.ManufacturingOrder) as IManufacturingOrder;

                        // Runs before LoadFromForm, so the UDO is read only after the data tables
                        // are saved.
                        ManufacturingOrderEventHandler.SaveAllDataTables(menuEvent.CurrentForm, true);

                        (mor as UIUDOBean).LoadFromForm(menuEvent.CurrentForm, true);

                        // Add mode and the planned status layout are set before Clone and
                        // LoadToFormWithDuplicate, so the copied values land in a form that adds a
                        // new document.
                        menuEvent.CurrentForm.Mode = BoFormMode.fm_ADD_MODE;

                        ManufacturingOrder.UISetFormByStatus(form, ManufacturingOrderStatus.Planned, true);
                        mor.Clone();

                        (mor as UIUDOBean).LoadToFormWithDuplicate(menuEvent.CurrentForm);

                        var items = form.Items;
                        var item1 = items.Item("Series");
                        var comboBox = (item1.Specific as SAPbouiCOM.ComboBox);
                        int docNum = 0;
                        // Same default series lookup as the new document reset at the top; the
                        // copied Series and DocNum are replaced by the default series and its next
                        // number.
                        int series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), "DORBEFEN_ManufacOrd", ref docNum);
                        var dataSources = form.DataSources;
                        var dbDataSources = dataSources.DBDataSources;
                        var dbDataSouce1 = dbDataSources.Item("@DORBEFEN_OMOR");
                        try
                        {
                            comboBox.ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
                            dbDataSouce1.SetValue("Series", 0, series.ToString());
                            dbDataSouce1.SetValue("DocNum", 0, docNum.ToString());
                        }
                        finally
                        {
                            // The wrappers from the Items and DataSources chains are released in
                            // this inner finally, while the outer finally unfreezes the form.
                            Memory.ReleaseComObject(dbDataSouce1, dbDataSources, dataSources, comboBox, item1, items);
                        }
                        }
                        finally
                        {
                            menuEvent.CurrentForm.Freeze(false);
                        }


                        break;
                    // The three time recording UIDs only pass the current form to their helpers.
                    case "DORBEFEN_M_TIMEREC":
                        CreateTimeReocrding(menuEvent.CurrentForm);

                        break;
                    case "DORBEFEN_M_TR_RSC":
                        CreateTimeRecordingResource(menuEvent.CurrentForm);
                        break;
                    case "DORBEFEN_M_TR_OPR":
                        CreateTimeRecordingOper(menuEvent.CurrentForm);

                        break;
                    case "SubCntrMatReports":
                        var mdo = UdoFactoryClass.CreateDocument(string.Empty,
                            ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                        (mdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                        // The report form reads DocEntry from a static property, so it is set
                        // before the form is dispatched and loaded.
                        SubcontractingMaterialReportForm.DocEntry = mdo.DocEntry;
                        FormDispatcher.Dispatch("DORBEFEN_SUBCMRpt").LoadForm(null);

                        break;
                    case "DORBEFEN_MOR_SemiProducts":
                        IManufacturingOrder manufOrder = UdoFactoryClass.CreateDocument(string.Empty,
                                ObjectTypes.ManufacturingOrder);
                        (manufOrder as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

                        // The order is loaded from the form and passed together with that form to
                        // CreateSemiMor.
                        CreateSemiMor(manufOrder, menuEvent.CurrentForm);

                        break;


                }

                // These checks sit after the switch, so a UID handled there is still compared
                // here; the prefix tests use StartsWith because those UIDs carry a suffix.
                if (menuEvent.MenuUID == "DORBEFEN_ReclcTree")
                {
                    CalculateOperationTimesTree(menuEvent.CurrentForm);
                }
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_MOR_ITEMeXPLODE"))
                {
                    ExplodeItem(menuEvent);
                }
                // The suffix after _MOROPERReL indexes the Operation children unshifted, unlike
                // the operation issue branches: _MOROPERReL4 reads Childs[4]. A suffix that does
                // not parse makes TryParse set lineId to 0, not the initial 1.
                if (menuEvent.MenuUID.StartsWith("_MOROPERReL"))
                {

                    try
                    {
                        form.Freeze(true);
                        var manufacturingOrder2 = UdoFactoryClass.CreateDocument(string.Empty,
                            ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                        RoutingOperationRelationManager man = new RoutingOperationRelationManager();
                        (manufacturingOrder2 as UIUDOBean).LoadFromForm(menuEvent.CurrentForm, true);

                        string number = menuEvent.MenuUID.Replace("_MOROPERReL", "");
                        int lineId = 1;

                        Int32.TryParse(number, out lineId);
                        
                        var routingOperationRelation =
                         (manufacturingOrder2 as UDOBean).Childs["Operation"].Childs[lineId] as
                             CylaLia.ProcessForce.API.Common.RoutingOperationRelations.
                             IBaseOperationRelation;

                        // Every manager property, including the parent and target form UniqueIDs,
                        // is set before Initialize runs on the target form.
                        man.UDO = manufacturingOrder2 as UDOBean;
                        man.Operation = routingOperationRelation;
                        man.RelationHolder = manufacturingOrder2.RoutingOperationRelations as
                            CylaLia.ProcessForce.API.Common.RoutingOperationRelations.IRoutingOperationRelationsHelper;
                        var targetForm = FormDispatcher.Dispatch("DORBEFEN_MOR_OPR_REL")
                            .LoadForm(null);
                        man.ParentForm = form.UniqueID;
                        man.U_FormUID = targetForm.UniqueID;

                        man.Initialize(targetForm);

                    }
                    finally
                    {
                        form.Freeze(false);

                    }


                }
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_MOR_MATERIALS_SHORTAGE"))
                {
                    // The text after the prefix becomes the shortage form's FatherUID; for example
                    // DORBEFEN_MOR_MATERIALS_SHORTAGEF_12 gives F_12.
                    var fatherUID = menuEvent.MenuUID.Replace("DORBEFEN_MOR_MATERIALS_SHORTAGE", string.Empty);
                    var mor = UdoFactoryClass.CreateDocument(string.Empty,
                            ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    (mor as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                    // The static ItemCode and udo are set before the form loads, and the new
                    // form's UniqueID is stored on the order form as msFormUid.
                    MaterialsShortageForm.ItemCode = mor.U_ItemCode;
                    MaterialsShortageForm.udo = mor;
                    var msForm = FormDispatcher.Dispatch("MaterialsShortage")
                            .LoadForm(null);
                    msForm.DataSources.UserDataSources.Item("FatherUID").Value = fatherUID;
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("msFormUid").Value = msForm.UniqueID;
                }
                // Reports and document creation run inside this try: a COMException is shown and
                // ends the handler, and any other exception is rethrown with the deepest message
                // found within two inner levels.
                try
                {
                if (menuEvent.MenuUID == "DORBEFEN_MORATReport")
                {
                    // DocEntry is read as text from row 0 of the first DB data source; an empty
                    // value makes Convert.ToInt32 throw FormatException, which the general catch
                    // below rethrows.
                    ManufacturingActualTaskProgressReportForm.DocEntry = Convert.ToInt32(menuEvent.CurrentForm.DataSources.DBDataSources.Item(0).GetValue("DocEntry", 0));
                    FormDispatcher.Dispatch("DORBEFEN_MORATRpt").LoadForm(null);
                }
                if (menuEvent.MenuUID == "DORBEFEN_MORTRRpt")
                {
                    ManufacturingTimeBookingReportForm.DocEntry = Convert.ToInt32(menuEvent.CurrentForm.DataSources.DBDataSources.Item(0).GetValue("DocEntry", 0));
                    FormDispatcher.Dispatch("DORBEFEN_MORTimeRep").LoadForm(null);
                }
                if (menuEvent.MenuUID == "DORBEFEN_MORQTRRpt")
                {
                    // RowNr, kept by the context menu initializer, selects the row of OprRscGrdDT;
                    // the line number and the trimmed operation and resource codes go to static
                    // properties before the registration form loads.
                    var rowNr = ManufacturingOrderContextMenuInitializer.RowNr;
                    var tableNR = form.DataSources.DataTables.Item("OprRscGrdDT");
                    var DocEntry = Convert.ToInt32(form.DataSources.DBDataSources.Item(0).GetValue("DocEntry", 0));
                    int LineNum = Convert.ToInt32(tableNR.GetValue("U_LineNum", rowNr));
                    string OperationCode = tableNR.GetValue("U_OprCode", rowNr).Trim();
                    string ResourceCode = tableNR.GetValue("U_RscCode", rowNr).Trim();

                    ManufacturingTimeQuantityRegistrationForm.DocEntry = DocEntry;
                    ManufacturingTimeQuantityRegistrationForm.LineNum = LineNum;
                    ManufacturingTimeQuantityRegistrationForm.OperationCode = OperationCode;
                    ManufacturingTimeQuantityRegistrationForm.ResourceCode = ResourceCode;

                    FormDispatcher.Dispatch("DORBEFEN_TQR").LoadForm(null);
                }
                // These UIDs only pass the form to the inventory document helpers;
                // DORBEFEN_fromProd and DORBEFEN_fromProdCoproduct pass the current form twice.
                if (menuEvent.MenuUID == "DORBEFEN_forProd")
                {
                    CreateInventoryGenExit(menuEvent.CurrentForm);
                }
                if (menuEvent.MenuUID == "SubCntrReports")
                {
                    SubcontractingProcurmentReportForm.DocEntry = Convert.ToInt32(menuEvent.CurrentForm.DataSources.DBDataSources.Item(0).GetValue("DocEntry", 0));
                    FormDispatcher.Dispatch("DORBEFEN_SUBCRpt").LoadForm(null);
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

                #region MOR Adjustment
                if (menuEvent.MenuUID.Equals("DORBEFEN_InvAdj"))
                {
                    // The right-clicked row picks the document line whose item and operation feed
                    // the adjustment action.
                    var row = RightClickMenuInfo.Instance.Row;

                    // The UDO is first loaded from the form only to get DocEntry, then replaced by
                    // a new UDO filled through GetByKey, so the action gets the document fetched
                    // by that key rather than the form's values.
                    this.manufacturingOrderUdo = UdoFactoryClass.CreateDocument("",
                        ObjectTypes.ManufacturingOrder);
                    (manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

                    var id = manufacturingOrderUdo.DocEntry;
                    this.manufacturingOrderUdo = UdoFactoryClass.CreateDocument("",
                        ObjectTypes.ManufacturingOrder);
                    manufacturingOrderUdo.GetByKey(id.ToString());
                    var docLine = ManufacturingOrderForm.GetDocumentsLine(form, row);

                    ICreateAdjustment action =
                        UdoFactoryClass.CreateAction(string.Empty, ActionType.pfCreateAdjustment);
                    action.ManufacturingOrder = manufacturingOrderUdo;
                    action.ItemCode = docLine.ItemCode;
                    action.OperEntry = docLine.OperationEntry;
                    action.OperLine = docLine.OperationLine;
                    // Operation type 59 selects AdjustmentLess and 60 selects AdjustmentPlus; any
                    // other type leaves AdjustmentType as the action had it.
                    if (docLine.OperationType == "59")
                    {
                       action.AdjustmentType = API.Actions.CreateAdjustment.HelpStructures.AdjustmentEnums.AdjustmentType.AdjustmentLess;
                    }
                    else if (docLine.OperationType == "60")
                    {
                       action.AdjustmentType = API.Actions.CreateAdjustment.HelpStructures.AdjustmentEnums.AdjustmentType.AdjustmentPlus;
                    }
                    object output;
                    // On success the manufacturing order form is opened again for the same
                    // DocEntry; on failure a translated error is shown.
                    if (action.DoAction(out output))
                    {
                        FormOpener.OpenDocumentForm(menuEvent.CurrentForm,
                            manufacturingOrderUdo.DocEntry.ToString(), ObjectTypes.ManufacturingOrder);
                    }
                    else
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_MANUFACTURING_ORDER_ADJUSTMENTS_PROCEED");
                    }
                }
                #endregion
                // The header-level issue and receipt pass a one-element DocEntry array, since the
                // selectors take an array of entries.
                if (menuEvent.MenuUID.Equals("DORBEFEN_MOROprHead"))
                {
                    this.manufacturingOrderUdo = UdoFactoryClass.CreateDocument("",
                        ObjectTypes.ManufacturingOrder);
                    (manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

                    var id = manufacturingOrderUdo.DocEntry;

                    OpenOperationsIssueSelector(new int[] { id }, menuEvent);
                }
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_MOROprRow"))
                {
                    this.manufacturingOrderUdo = UdoFactoryClass.CreateDocument("",
                        ObjectTypes.ManufacturingOrder);
                    (manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

                    string number = menuEvent.MenuUID.Replace("DORBEFEN_MOROprRow", "");
                    int lineId = 1;

                    Int32.TryParse(number, out lineId);

                    // The menu suffix is treated as one-based and shifted down by one to give the
                    // position passed to SetCurrentLine. For example, "DORBEFEN_MOROprRow3" selects
                    // position 2.
                    manufacturingOrderUdo.RoutingOperations.SetCurrentLine(lineId - 1);

                    // The chosen operation's U_LineNum, not the menu suffix, goes to
                    // CreateOperationsIssue along with the loaded UDO and the form.
                    ManufacturingOrderEventHandler.CreateOperationsIssue(manufacturingOrderUdo.DocEntry, new int[] { manufacturingOrderUdo.RoutingOperations.U_LineNum }, manufacturingOrderUdo, menuEvent.CurrentForm);
                }
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_MORRcptOprRow"))
                {
                    this.manufacturingOrderUdo = UdoFactoryClass.CreateDocument("",
                        ObjectTypes.ManufacturingOrder);
                    (manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

                    string number = menuEvent.MenuUID.Replace("DORBEFEN_MORRcptOprRow", "");
                    int lineId = 1;

                    Int32.TryParse(number, out lineId);

                    // Same one-based suffix as the operation issue branch. For example,
                    // "DORBEFEN_MORRcptOprRow1" selects position 0 before the receipt is created from
                    // its U_LineNum.
                    manufacturingOrderUdo.RoutingOperations.SetCurrentLine(lineId - 1);

                    // As with the issue, the receipt gets the selected operation's U_LineNum in a
                    // one-element array.
                    ManufacturingOrderEventHandler.CreateOperationsReceipt(manufacturingOrderUdo.DocEntry, new int[] { manufacturingOrderUdo.RoutingOperations.U_LineNum }, manufacturingOrderUdo, menuEvent.CurrentForm);



                    
                }
                if (menuEvent.MenuUID.Equals("DORBEFEN_MORRcptOprHead"))
                {
                    this.manufacturingOrderUdo = UdoFactoryClass.CreateDocument("",
                        ObjectTypes.ManufacturingOrder);
                    (manufacturingOrderUdo as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

                    var id = manufacturingOrderUdo.DocEntry;

                    OpenOperationsReceiptSelector(new int[] { id }, menuEvent);
                }
              
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    // The return ends the handler after the error is displayed; the outer finally
                    // still releases the form.
                    CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex);
                        return;
                  
                }
                catch (Exception ex)
                {

                    // Example: an exception wrapping one that wraps a third yields the third's
                    // message, and a fourth level is not reached. The original exception becomes
                    // the InnerException of the new one.
                    string error = string.Empty;
                    if (ex.InnerException == null)
                        error = ex.Message;
                    else if (ex.InnerException.InnerException == null)
                        error = ex.InnerException.Message;
                    else
                        error = ex.InnerException.InnerException.Message;
                    throw new Exception(error, ex);
                }
            }
            finally
            {
                // Runs after every path from the outer try onward, including the COM error return
                // and rethrown exceptions.
                Memory.ReleaseComObject(form);
            }

        }

    }
}
