/*
 * Reacts to menu clicks on the form named in the EnableEvent attribute. Before a click, menus
 * "1282" and "1281" blank three user data sources, and a menu whose ID starts with the
 * quality-control prefix opens a list of test protocols. After a click, matrix add or delete
 * requests are handed to MatrixContextMenuManager. For several menu IDs the handler builds an
 * empty additional batch details document, fills it from the current form, and uses its item code,
 * batch number, system number or Code to open another form or report. State is shared through
 * static members of AddtitionalBatchDetailsForm and ActivityReportForm.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.SAP.Activity;
using CylaLia.ProcessForce.UI.Forms.Custom.ActivityReport;
using CylaLia.ProcessForce.UI.Forms.Custom.AdditionalBatchDetails;
using System;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_AdtBtch")]
    internal class AdditionalBatchDetailsContextMenueEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Only these two menu IDs clear the item name, base document number and
                // manufacturing document number fields. Any other ID that lacks the
                // quality-control prefix falls through with no action.
                if (menuEvent.MenuUID == "1282" || menuEvent.MenuUID == "1281")
                {
                    SAPbouiCOM.Form form = menuEvent.CurrentForm;
                    form.DataSources.UserDataSources.Item("ItmNamDS").ValueEx = String.Empty;
                    form.DataSources.UserDataSources.Item("BaseDocNum").ValueEx = String.Empty;
                    form.DataSources.UserDataSources.Item("MnfDocNum").ValueEx = String.Empty;
                }
                else if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
                {
                    // QualityControlData is passed by ref, so the helper can reassign the shared
                    // static field itself.
                    QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref AddtitionalBatchDetailsForm.QualityControlData, "BT");
                }

            }
            catch { throw; }
        }

        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {

                // The add and delete branches exclude each other. Each passes a new empty document
                // to the manager and then disposes the context menu. The checks below are separate
                // ifs rather than else-ifs, so they are still tested after either branch runs.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    MatrixContextMenuManager.AddRow(menuEvent, CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);

                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                // The batch number, Code and item code read from the form are passed to
                // AssignActivity under the document type "DORBEFEN_AdditonalBatch", with an empty
                // last argument. Any exception in this block is caught and dropped, so no message
                // reaches the user.
                if (menuEvent.MenuUID == "CrtAct")
                {
                    try
                    {
                        SAPbouiCOM.Form form = menuEvent.CurrentForm;
                        CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails header = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails);
                        header.LoadFromForm(form);
                        AcctivityAssigner.AssignActivity("DORBEFEN_AdditonalBatch", header.U_DistNumber, header.Code, header.U_ItemCode, "");

                    }
                    catch
                    {
                        //ignored
                    }

                }
                if (menuEvent.MenuUID == "ActRpt")
                {
                    // Sets the activity report's static context from this form, then opens the
                    // report.
                    OpenActivityReport(menuEvent.CurrentForm);
                }
                if (menuEvent.MenuUID == "adtb_btpr")
                {
                    try
                    {
                        SAPbouiCOM.Form form = menuEvent.CurrentForm;
                        CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails header = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails);
                        header.LoadFromForm(form);
                        string distNumber = header.U_DistNumber;
                        string itemCode = header.U_ItemCode;
                        // Both values must be non-empty. For example, item "A1" with an empty
                        // batch shows the status-bar message and opens no form.
                        if (!String.IsNullOrEmpty(distNumber) && !String.IsNullOrEmpty(itemCode))
                        {
                            // The trace form is loaded first and then given item code, batch and
                            // system number. The system number is looked up by item and batch
                            // through GetSystemNo, with an empty first argument.
                            SAPbouiCOM.Form traceForm = FormDispatcher.Dispatch("DORBEFEN_BTCr").LoadForm(null);
                            traceForm.DataSources.UserDataSources.Item("ItemCode").ValueEx = itemCode;
                            traceForm.DataSources.UserDataSources.Item("Batch").ValueEx = distNumber;
                            traceForm.DataSources.UserDataSources.Item("SysNumber").ValueEx = CylaLia.ProcessForce.Tools.BatchTraceability.BatchTraceabilityDataRetriever.GetSystemNo("", itemCode, distNumber);
                        }
                        else
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_Complaint_ItemCode_Batch_Required_For_Pert");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while loading or opening is shown as a short error in the
                        // status bar instead of propagating.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        // Runs whether opening succeeded or failed. It removes the "adtb_btpr"
                        // entry from the submenus of menu "1280", and the Exists check keeps
                        // RemoveEx from being called when the entry is already gone.
                        var menu = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                        if (menu.SubMenus.Exists("adtb_btpr"))
                        {
                            menu.SubMenus.RemoveEx("adtb_btpr");
                        }
                    }
                }
                if (menuEvent.MenuUID == "adtb_btpr360")
                {
                    try
                    {
                        SAPbouiCOM.Form form = menuEvent.CurrentForm;
                        CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails header = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails);
                        header.LoadFromForm(form);
                        string distNumber = header.U_DistNumber;
                        string itemCode = header.U_ItemCode;
                        // Uses the same non-empty check on item code and batch as the branch
                        // above.
                        if (!String.IsNullOrEmpty(distNumber) && !String.IsNullOrEmpty(itemCode))
                        {
                            // Unlike the trace form above, the system number comes straight from
                            // the document's U_SysNumber, not from a lookup. It is passed with the
                            // item code as string parameters to the "CT_BT_Overview" plugin form.
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenAppEnginePluginForm("CT_BT_Overview", new System.Collections.Generic.Dictionary<string, string>() { { "ItemCode", itemCode }, { "SysNum", header.U_SysNumber.ToString() } });
                        }
                        else
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_Complaint_ItemCode_Batch_Required_For_Pert");
                        }
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        // Removes the "adtb_btpr360" entry from menu "1280" after each click,
                        // whatever the outcome.
                        var menu = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                        if (menu.SubMenus.Exists("adtb_btpr360"))
                        {
                            menu.SubMenus.RemoveEx("adtb_btpr360");
                        }
                    }
                }
                // This branch has no local handler, so an exception from loading the document or
                // opening the report reaches the caller through the outer rethrow.
                if (menuEvent.MenuUID == "btrep")
                {
                    SAPbouiCOM.Form form = menuEvent.CurrentForm;
                    CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails header = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails);
                    header.LoadFromForm(form);
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenBatchNumberTransactionReport(header.U_ItemCode, header.U_DistNumber);
                }
            }
            catch { throw; }
        }
        /// <summary>
        /// Sets ActivityReportForm's static DocType and DocEntry before dispatching
        /// "DORBEFEN_ActivRpt". DocEntry takes the document's Code, so the static values must be in
        /// place before LoadForm is called.
        /// </summary>
        private void OpenActivityReport(SAPbouiCOM.Form form)
        {
            ActivityReportForm.DocType = "DORBEFEN_AdditonalBatch";
            CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails);
            document.LoadFromForm(form);
            ActivityReportForm.DocEntry = document.Code;
            FormDispatcher.Dispatch("DORBEFEN_ActivRpt").LoadForm(null);


        }
        /// <summary>
        /// Parameterless constructor; the handler keeps no instance state.
        /// </summary>
        public AdditionalBatchDetailsContextMenueEventHandler()
        {
        }

    }
}
