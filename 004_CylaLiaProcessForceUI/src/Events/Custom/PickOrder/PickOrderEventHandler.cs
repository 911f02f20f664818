/*
 * Handles item events for the pick order form. Every matrix link-press branch builds a fresh pick
 * order document from the form's current data and selects the clicked row. It then opens a related
 * form or selector and usually stops the default link action. The bin allocation branch stores the
 * UID of the window it opens in the "AssgForm" user data source, and the form-activate handler
 * reads that UID to bring that window forward. A "Load" counter in another user data source lets a
 * set number of matrix loads be skipped.
 */
#region

using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using UDO.Blank;
using UDO.Blank.PickOrder;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    internal class PickOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Registers the date box and the required items matrix as the items to validate, then sets
        /// up the resize and restore helpers the base class uses.
        /// </summary>
        public PickOrderEventHandler()
        {
            isFormResizedForInitialization = true;
            itemsToValidate = new List<string>();
            itemsToValidate.Add("porDatBox");
            itemsToValidate.Add("porRqIMtx");
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        [LogAspect(LoggingEventOptions = LoggingEventOptions.LogExecutionTime | LoggingEventOptions.LogExceptions | LoggingEventOptions.LogEntryExit)]
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // "AssgForm" holds the UID of a child window opened from this form, such as the
                // bin allocation form. While it is non-empty, activating the pick order sends
                // focus back to that window.
                var asg = itemEvent.CurrentForm.DataSources.UserDataSources.Item("AssgForm").Value;

                if (!string.IsNullOrEmpty(asg))
                {
                    // If no open form has the stored UID, Item throws. The empty catch then lets
                    // the activation go on with default handling.
                    try
                    {
                        Core.Connection.ConnectionHolder.Application.Forms.Item(asg).Select();
                        SetBubbleEvent(false);
                    }
                    catch { }
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        [LogAspect(LoggingEventOptions = LoggingEventOptions.LogExecutionTime | LoggingEventOptions.LogExceptions | LoggingEventOptions.LogEntryExit)]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // This branch does not return, but the later branches test other column IDs, so
                // none of them match after it.
                if (itemEvent.ItemUID == "porRqIMtx" && itemEvent.ColUID == "rqrevCCol")
                {
                    var pickForm = itemEvent.CurrentForm;
                    var load = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocumentPickOrder) as IPickOrder;
                    (load as UIUDOBean).LoadFromForm(pickForm);
                    load.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                    API.UI.FormOpener.OpenItemDetails(load.RequiredItems.U_ItemCode);
                    SetBubbleEvent(false);
                }
                
                // A false result from ConfigureBaseDocumentEntryColumn puts a translated error on
                // the status bar. This branch never calls SetBubbleEvent(false).
                if (itemEvent.ItemUID == "porRqIMtx" && itemEvent.ColUID == "rqIBDECol")
                {
                    var pickForm = itemEvent.CurrentForm;
                    var load = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocumentPickOrder) as IPickOrder;
                    (load as UIUDOBean).LoadFromForm(pickForm);

                    if (!ConfigureBaseDocumentEntryColumn(pickForm, load, itemEvent.Row - 1))
                    {
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrder_InvalidDocumentTypeForDisplayingError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }

                    return;
                }

                // This test and the next two check only the column ID, not the item UID, so they
                // match that column on any matrix of the form.
                if (itemEvent.ColUID.Equals("rqBinAlloc"))
                {
                    var pickOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocumentPickOrder) as IPickOrder;
                    var pickForm = itemEvent.CurrentForm;
                    (pickOrder as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(pickForm, true);
                    pickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);

                    var manageType = CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType(String.Empty, pickOrder.RequiredItems.U_ItemCode);

                    // Items whose manage type is "B" or "S" go to the selector helper. All others
                    // get the bin allocation form filled with BinManageType.None.
                    if (manageType == "B" || manageType == "S")
                    {
                        UI.Events.Helpers.PickOrderHelper.ShowSelector(itemEvent.CurrentForm, pickOrder, itemEvent.Row - 1);
                    }
                    else
                    {
                        UI.Forms.Custom.PickOrderSelector.BinAllocation.PickOrderBinAllocationForm binAllocationFormCntr = new UI.Forms.Custom.PickOrderSelector.BinAllocation.PickOrderBinAllocationForm(Core.Connection.ConnectionHolder.Application);
                        binAllocationFormCntr.SetPathToFormXML("UI/Forms/Custom/PickOrderSelector/BinAllocation/DORBEFEN_POBinAlloc.xml");
                        var binAllocationForm = binAllocationFormCntr.LoadForm();
                        // Recording the new form's UID here is what lets OnFormActivateAfter
                        // return focus to it when the pick order is activated.
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("AssgForm").Value = binAllocationForm.UniqueID;
                        UI.Forms.Custom.PickOrderSelector.BinAllocations.PickOrderBinController.FilBinAllocationForm(binAllocationForm, pickOrder, BinManageType.None, pickForm.UniqueID, itemEvent.Row - 1);
                    }

                    SetBubbleEvent(false);
                    return;
                }

                if (itemEvent.ColUID == "oprCdCol")
                {
                    var pickOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocumentPickOrder) as IPickOrder;
                    var pickForm = itemEvent.CurrentForm;
                    (pickOrder as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(pickForm, true);
                    pickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);

                    // With no operation code on the line, nothing opens, but the default link
                    // action is still suppressed.
                    if (!string.IsNullOrEmpty(pickOrder.RequiredItems.U_OprCode))
                    {
                        string operationCode = API.Tools.ItemUtils.Technology.GetOperationCode(String.Empty, pickOrder.RequiredItems.U_OprCode);
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_14", operationCode, ObjectTypes.RoutingStep, false);
                    }
                    SetBubbleEvent(false);
                    return;
                }

                if (itemEvent.ColUID == "rqIItCCol")
                {
                    var load = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocumentPickOrder) as IPickOrder;
                    (load as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    load.RequiredItems.SetCurrentLine(itemEvent.Row - 1);

                    // The bill of materials opens, and the default link is blocked, only when a
                    // BOM code exists for the line's item and revision; otherwise the default link
                    // action runs.
                    if (!string.IsNullOrEmpty(API.Tools.ItemUtils.Technology.GetBomCode("", load.RequiredItems.U_ItemCode, load.RequiredItems.U_Revision)))
                    {
                        API.UI.FormOpener.OpenBillOfMaterials(load.RequiredItems.U_ItemCode, load.RequiredItems.U_Revision, false);
                        SetBubbleEvent(false);
                    }

                    return;
                }

                if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
                {
                    var recipientForm = application.Forms.Item(itemEvent.FormUID);
                    // Unlike the other branches, this passes itemEvent.Row as is, without the
                    // minus-one conversion.
                    UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(ObjectTypes.DocumentPickOrder, "porRqIMtx", itemEvent.Row, recipientForm, itemEvent.CurrentForm.UniqueID, CylaLia.ProcessForce.API.Documents.SelectDistributionRule.Objects.PickOrderRequiredItems.ToString()
                    );
                    SetBubbleEvent(false,"");
                    return;
                }

            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        [LogAspect(LoggingEventOptions = LoggingEventOptions.LogExecutionTime | LoggingEventOptions.LogExceptions | LoggingEventOptions.LogEntryExit)]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var frmMgr = itemEvent.CurrentForm;

                try
                {
                    // "Load" counts matrix loads still to be blocked. A value of "2" blocks the
                    // next two loads, storing "1" and then "0", and the third load goes through.
                    var i = Convert.ToInt32((frmMgr.DataSources.UserDataSources.Item("Load").Value));

                    if (i > 0)
                    {
                        SetBubbleEvent(false);
                        frmMgr.DataSources.UserDataSources.Item("Load").Value = (i - 1).ToString();
                    }
                }
                catch (Exception) { }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }
    }
}
