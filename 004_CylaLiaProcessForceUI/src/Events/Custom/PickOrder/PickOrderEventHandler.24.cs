/*
 * Handles item events for the pick order form: it routes link arrow clicks in its matrix columns
 * to detail or helper forms, keeps one child form tied to it through the "AssgForm" user data
 * source, and cancels matrix loads while a "Load" counter is positive. Most link branches rebuild
 * a pick order document from the form and move to the clicked line before opening anything. The
 * child form id is written when a bin allocation form opens. Activation reads it to bring that
 * form forward, and closing reads it to close that form too.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocation;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;

using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    partial class PickOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Registers the date box and the required items matrix as items to validate, then prepares
        /// resize info and a restore-adjust helper.
        /// </summary>
        public PickOrderEventHandler()
        {
            this.isFormResizedForInitialization = true;
            this.itemsToValidate = new List<string>();
            this.itemsToValidate.Add("porDatBox");
            this.itemsToValidate.Add("porRqIMtx");
            this.InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }
        /// <summary>
        /// While a child form id is stored, activating the pick order selects that child instead
        /// and stops the event. Any failure selecting it is swallowed, so a stale id leaves
        /// activation as it was.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            String asignedFormId;

            try
            {

                asignedFormId = itemEvent.CurrentForm.DataSources.UserDataSources.Item("AssgForm").Value;
                if (!String.IsNullOrEmpty(asignedFormId))
                {
                    try
                    {
                        ConnectionHolder.Application.Forms.Item(asignedFormId).Select();
                        base.SetBubbleEvent(false);
                    }
                    catch
                    { }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Each column check below runs independently. Only the first, second and last also test
        /// the item id, so the other three react to that column id in any matrix of the form.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "porRqIMtx" && itemEvent.ColUID == "rqrevCCol")
                {
                    SAPbouiCOM.Form form;
                    form = itemEvent.CurrentForm;

                    IPickOrder po = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                    (po as UIUDOBean).LoadFromForm(form);
                    po.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                    FormOpener.OpenItemDetails(po.RequiredItems.U_ItemCode);

                    base.SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "porRqIMtx" && itemEvent.ColUID == "rqIBDECol")
                {
                    SAPbouiCOM.Form form;
                    form = itemEvent.CurrentForm;

                    IPickOrder po = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                    (po as UIUDOBean).LoadFromForm(form);

                    // A false result only shows the error message. The event still bubbles in that
                    // case.
                    if (!ConfigureBaseDocumentEntryColumn(form, po, itemEvent.Row - 1))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_InvalidDocumentTypeForDisplayingError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
                // The form is loaded with the extra true flag here. Items with a manage type of
                // "B" or "S" go to the selector; all others get a plain bin allocation form with
                // BinManageType.None.
                if (itemEvent.ColUID.Equals("rqBinAlloc" ))
                {
                    IPickOrder order = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                    SAPbouiCOM.Form baseForm = itemEvent.CurrentForm;
                    (order as UIUDOBean).LoadFromForm(baseForm, true);

                    order.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                    string manageType = CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType(itemCode: order.RequiredItems.U_ItemCode);

                    if (manageType == "B" || manageType == "S")
                    {
                        PickOrderHelper.ShowSelector(itemEvent.CurrentForm, order, itemEvent.Row - 1);
                    }
                    else
                    {
                        PickOrderBinAllocationForm form = new PickOrderBinAllocationForm(ConnectionHolder.Application);
                        form.SetPathToFormXML("UI/Forms/Custom/PickOrderSelector/BinAllocation/DORBEFEN_POBinAlloc.xml");
                        SAPbouiCOM.Form binForm = form.LoadForm(null);

                        // Storing the child's UniqueID is what lets OnFormActivateAfter redirect
                        // focus to it and OnFormCloseBefore close it.
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("AssgForm").Value = binForm.UniqueID;

                        PickOrderBinController.FilBinAllocationForm(binForm, order, BinManageType.None, baseForm.UniqueID, itemEvent.Row - 1);
                    }

                    // Default link handling is suppressed for both the selector and the plain bin
                    // form path.
                    base.SetBubbleEvent(false);
                }
                // The operation code is looked up from the line's U_OprCode before opening master
                // data form "DORBEFEN_14". The event is stopped even when U_OprCode is empty and
                // nothing opens.
                if (itemEvent.ColUID == "oprCdCol")
                {
                    SAPbouiCOM.Form form;
                    form = itemEvent.CurrentForm;

                    IPickOrder po = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                    (po as UIUDOBean).LoadFromForm(form, true);

                    po.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                    if (!String.IsNullOrEmpty(po.RequiredItems.U_OprCode))
                    {
                        string operCode = ItemUtils.Technology.GetOperationCode(itemCode: po.RequiredItems.U_OprCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_14", operCode);
                    }

                    base.SetBubbleEvent(false);
                }
                if (itemEvent.ColUID == "rqIItCCol")
                {
                    IPickOrder po = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                    (po as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    po.RequiredItems.SetCurrentLine(itemEvent.Row - 1);

                    // The bill of materials opens only when a BOM code exists for the line's item
                    // code and revision. Otherwise the event keeps bubbling to default handling.
                    if (!String.IsNullOrEmpty(ItemUtils.Technology.GetBomCode(itemCode: po.RequiredItems.U_ItemCode, revision: po.RequiredItems.U_Revision)))
                    {
                        FormOpener.OpenBillOfMaterials(itemCode: po.RequiredItems.U_ItemCode, revision: po.RequiredItems.U_Revision);
                        base.SetBubbleEvent(false);
                    }
                }
                if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
                {
                    SAPbouiCOM.Form form = this.application.Forms.Item(itemEvent.FormUID);
                    // Unlike the other branches, this passes the 1-based row unchanged and takes
                    // the form from the application by FormUID.
                    SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(CylaLia.ProcessForce.API.Core.ObjectTypes.PickOrder, "porRqIMtx", itemEvent.Row, form, itemEvent.CurrentForm.UniqueID, CylaLia.ProcessForce.API.Documents.SelectDistributionRule.Objects.PickOrderRequiredItems.ToString());
                    base.SetBubbleEvent(false,"");
                    
                }
            }
            catch (Exception ex)
            {

                throw;
            }

        }

        /// <summary>
        /// Acts as a countdown: each matrix load is cancelled while "Load" is positive, and the
        /// counter drops by one. For example, "2" cancels the next two loads and lets the third
        /// run. A value that fails to parse is swallowed, so the load proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form;
            form = itemEvent.CurrentForm;
            
            int load;
            
            
            try
            {
                load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    base.SetBubbleEvent(false);
                    
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1    ).ToString();
                }
            }
            catch (Exception ex)
            {

            }


        }
        /// <summary>
        /// Closes the stored child form along with the pick order. Any error finding or closing it
        /// is swallowed, so the pick order still closes.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                try
                {
                    string asginedFormId = itemEvent.CurrentForm.DataSources.UserDataSources.Item("AssgForm").Value.Trim();
                    ConnectionHolder.Application.Forms.Item(asginedFormId).Close();
                }
                catch (Exception ex)
                {

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
