/*
 * Handles add and update events of form type 70001 by extracting revaluation data from the form
 * before the save and updating the item costing records after it. The inherited status flag links
 * the two phases: the Before handler sets it from the extraction result, and the After handler
 * checks it and then resets it. If extraction throws, the error is shown and registered, and
 * SetBubbleEvent(false) stops the add or update from going ahead.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
    /// <summary>
    /// The attribute registers the handler for form type 70001, and HandleEvent applies the same
    /// filter again to each event.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("70001")]
    class ItemRevaluationDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemRevaluationDataEventHandler()
            : base()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Extract's boolean result becomes the status flag, which decides whether the
                // matching After handler revalues anything.
                status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
            }
            catch (Exception e)
            {
                status = false;
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (status)
                {
                    // Revaluation needs both a successful extraction and a data entry keyed by
                    // this form's UID; if either is missing, the save completes without any
                    // costing change.
                    if (ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                    {
                        Revaluate(businessObjectInfo.FormUID, "000");
                    }
                }
            }
            catch (Exception E)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(E.Message, true, E);
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(E.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // The flag is reset in finally, so a later After event with no new Before step
                // cannot reuse an old success, even when Revaluate throws.
                status = false;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Updates follow the same extract-then-revalue sequence as adds.
                status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
            }
            catch (Exception e)
            {
                status = false;
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (status)
                {
                    if (ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                    {
                        Revaluate(businessObjectInfo.FormUID, "000");
                    }
                }
            }
            catch (Exception E)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(E.Message, true, E);
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(E.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                status = false;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact string match on the form type is required, so other forms never reach these
            // handlers.
            return businessObjectInfo.FormTypeEx == "70001";
        }

        private void Revaluate(string formUid, string costCategory)
        {
            // Each extracted row is applied to every revision of its item, so two rows whose items
            // have three revisions each lead to six Get calls.
            foreach (ItemRevaluationData revaluationData in ItemRevaluationDataExtractor.RevaluationData[formUid])
            {
                foreach (string itemRevision in CostingTools.GetItemRevisions(string.Empty, revaluationData.ItemCode))
                {
                    IItemCosting itemCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OItemCosting);
                    // A revision that has no costing record for this item and cost category is
                    // skipped without a message.
                    if (itemCosting.Get(revaluationData.ItemCode, itemRevision, costCategory))
                    {
                        itemCosting.Revaluate(revaluationData.NewCost, revaluationData.Warehouse);
                        // A non-zero Update result counts as a failure and shows an error, but the
                        // loop goes on with the remaining revisions. An exception ends the loop
                        // and is caught by the After handler.
                        if (((IUDOBean)itemCosting).Update() != 0)
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_InventoryRevaluation_ItemCostingDataUpdateFailure", new object[] { revaluationData.ItemCode, itemRevision, costCategory });
                        }
                    }
                }
            }
        }
    }
}
