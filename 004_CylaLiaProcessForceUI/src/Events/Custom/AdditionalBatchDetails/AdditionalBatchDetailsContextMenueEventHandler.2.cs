/*
 * Carries out the actions behind the context-menu entries of the additional batch detail form.
 * Before menus 1281 and 1282 run, three form-bound user data sources are cleared, and the
 * quality-control entry opens a list of test protocols before the click continues. After a click,
 * matrix row creation and deletion go to MatrixContextMenuManager. Each other entry gets a fresh
 * additional batch detail document from the factory and fills it from the current form with
 * LoadFromForm. It then uses that document's batch number, item code, Code or system number to
 * open an activity, a report or a traceability view.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.SAP.Activity;
using CylaLia.ProcessForce.UI.Forms.Custom.ActivityReport;
using CylaLia.ProcessForce.UI.Forms.Custom.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.BatchTraceability;
using System;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    /// <summary>
    /// Handles clicks on context-menu entries of forms of type DORBEFEN_AdtBtch; the entries
    /// themselves are added and removed by AdditionalBatchDetailsContextMenuInitializer.
    /// </summary>
    [EnableEvent("DORBEFEN_AdtBtch")]
    internal class AdditionalBatchDetailsContextMenueEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // For 1281 and 1282, three user data sources are emptied and the method returns at
            // once. The quality-control check below therefore never runs for these menus.
            if (menuEvent.MenuUID == "1282" || menuEvent.MenuUID == "1281")
            {
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ItmNamDS").ValueEx = string.Empty;
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("BaseDocNum").ValueEx = string.Empty;
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("MnfDocNum").ValueEx = string.Empty;

                return;
            }

            // StartsWith, not equality, so any UID that begins with this entry's ID matches. The
            // static QualityControlData of the form class is passed by reference, which lets the
            // call replace that shared instance.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
            {
                QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref AddtitionalBatchDetailsForm.QualityControlData, "BT");
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The event type is looked up once per branch. A Create or Delete row action receives
            // its own empty document from the factory, and the context menu is disposed after the
            // row change.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Create)
            {
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetail));
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetail));
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }

            // These checks are separate ifs rather than else-ifs, but every UID is distinct, so at
            // most one of them runs for a click.
            if (menuEvent.MenuUID == "CrtAct")
            {
                // Any failure while loading the form or assigning the activity is caught and shown
                // on the status bar, so a click never throws to the caller.
                try
                {
                    Form form = menuEvent.CurrentForm;
                    IAdditionalBatchDetails document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetail);
                    (document as UIUDOBean).LoadFromForm(form);
                    // Uses the same DORBEFEN_AdditonalBatch type string as OpenActivityReport,
                    // with the record Code as the key in both places.
                    AcctivityAssigner.AssignActivity( "DORBEFEN_AdditonalBatch", document.U_DistNumber, document.Code, document.U_ItemCode, "");
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            if (menuEvent.MenuUID == "ActRpt")
            {
                OpenActivityReport(menuEvent.CurrentForm);
            }
            if (menuEvent.MenuUID == "adtb_btpr")
            {
                try
                {
                    var form = menuEvent.CurrentForm;
                    IAdditionalBatchDetails document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetail);
                    (document as UIUDOBean).LoadFromForm(form);

                    var batchNumber = document.U_DistNumber;
                    var itemCode = document.U_ItemCode;

                    // Both values are required. For a batch "B1" with an empty item code, only the
                    // status message appears and no form opens.
                    if (!string.IsNullOrEmpty(batchNumber) && !string.IsNullOrEmpty(itemCode))
                    {
                        // The report form is loaded first and its user data sources are filled
                        // afterwards. SysNumber is looked up from the item code and batch, with an
                        // empty first argument.
                        var batchTrReportForm = FormDispatcher.Dispatch("DORBEFEN_BTCr").LoadForm();
                        batchTrReportForm.DataSources.UserDataSources.Item("ItemCode").ValueEx = itemCode;
                        batchTrReportForm.DataSources.UserDataSources.Item("Batch").ValueEx = batchNumber;
                        batchTrReportForm.DataSources.UserDataSources.Item("SysNumber").ValueEx = BatchTraceabilityDataRetriever.GetSystemNo("", itemCode, batchNumber);

                    }
                    else
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_Complaint_ItemCode_Batch_Required_For_Pert");
                    }
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    // The finally block removes the entry in every case: after the form opened,
                    // after the message about missing values, or after a caught exception.
                    MenuItem mnuItem = ConnectionHolder.Application.Menus.Item("1280");
                    if (mnuItem.SubMenus.Exists("adtb_btpr"))
                    {
                        mnuItem.SubMenus.RemoveEx("adtb_btpr");
                    }
                }
            }

            if (menuEvent.MenuUID == "adtb_btpr360")
            {
                try
                {
                    var form = menuEvent.CurrentForm;
                    IAdditionalBatchDetails document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetail);
                    (document as UIUDOBean).LoadFromForm(form);

                    var batchNumber = document.U_DistNumber;
                    var itemCode = document.U_ItemCode;

                    if (!string.IsNullOrEmpty(batchNumber) && !string.IsNullOrEmpty(itemCode))
                    {
                        // Only the batch number and item code are checked, yet the plugin receives
                        // the item code and the document's own system number rather than the batch
                        // number.
                        var parameters = new Dictionary<string, string> { { "ItemCode", itemCode }, { "SysNum", document.U_SysNumber.ToString() } };
                        FormOpener.OpenAppEnginePluginForm("CT_BT_Overview", parameters);
                    }
                    else
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_Complaint_ItemCode_Batch_Required_For_Pert");
                    }
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    // As with adtb_btpr, the entry is removed in every outcome, including after a
                    // caught exception.
                    MenuItem mnuItem = ConnectionHolder.Application.Menus.Item("1280");
                    if (mnuItem.SubMenus.Exists("adtb_btpr360"))
                    {
                        mnuItem.SubMenus.RemoveEx("adtb_btpr360");
                    }
                }
            }
            // No try block surrounds this path. A failure while loading the document or opening
            // the report is not shown on the status bar but reaches the caller.
            if (menuEvent.MenuUID == "btrep")
            {

                Form form = menuEvent.CurrentForm;
                IAdditionalBatchDetails document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetail);
                (document as UIUDOBean).LoadFromForm(form);
                FormOpener.OpenBatchNumberTransactionReport(document.U_ItemCode, document.U_DistNumber);
            }
        }
        /// <summary>
        /// Sets the static DocType and DocEntry of ActivityReportForm before DORBEFEN_ActivRpt is
        /// dispatched, so both values are already assigned when the form loads. DocEntry receives
        /// the record Code, not a numeric entry read from the form.
        /// </summary>
        private void OpenActivityReport(Form form)
        {
            ActivityReportForm.DocType = "DORBEFEN_AdditonalBatch";
            IAdditionalBatchDetails document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetail);
            (document as UIUDOBean).LoadFromForm(form);
            ActivityReportForm.DocEntry = document.Code;
            CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_ActivRpt").LoadForm();
        }
    }
}
