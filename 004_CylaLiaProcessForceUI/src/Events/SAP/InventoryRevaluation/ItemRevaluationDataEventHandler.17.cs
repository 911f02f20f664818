/*
 * Updates item costing records after a revaluation document is added or updated. Each Before
 * handler runs ItemRevaluationDataExtractor.Extract on the form and keeps the result in status. If
 * extraction throws, the error is shown and registered, and SetBubbleEvent(false) cancels the add
 * or update. Each After handler calls Revaluate only when status is true and RevaluationData has
 * an entry for the form UID, then resets status in finally. So status carries the extraction
 * result from a Before call to the matching After call.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
    [EnableEvent("70001")] // Inventory Revaluation 70001 SAP
    internal class ItemRevaluationDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
            }
            catch (System.Exception ex)
            {
                // Clearing status on failure keeps the matching After handler from revaluating.
                status = false;
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Both conditions must hold: if extraction returned false, or nothing is stored
                // under this form UID, no costing record is touched.
                if (status && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                {
                    // Costing records are revaluated only in cost category "000".
                    Revaluate(businessObjectInfo.FormUID, "000");
                }
            }
            catch (System.Exception ex)
            {
                // Failures here are registered and shown; unlike the Before handlers, nothing
                // calls SetBubbleEvent(false).
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Resetting in finally means the next operation starts with false, even after an
                // exception.
                status = false;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Same extraction and failure handling as on add, so an update is cancelled when
                // extraction throws.
                status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
            }
            catch (System.Exception ex)
            {
                status = false;
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Same conditions as after an add: true status and an entry for this form UID.
                if (status && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                {
                    Revaluate(businessObjectInfo.FormUID, "000");
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Resetting in finally means no later event can reuse this operation's result.
                status = false;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "70001";

        /// <summary>
        /// For each revaluation line stored for the form, gets all revisions of the line's item.
        /// For each revision that has a costing record in the category, it applies the line's new
        /// cost for the line's warehouse and saves. Example: two lines whose items each have three
        /// revisions lead to at most six costing updates.
        /// </summary>
        private void Revaluate(string formUid, string costCategory)
        {
            foreach (var item in ItemRevaluationDataExtractor.RevaluationData[formUid])
            {
                var revs = API.Documents.Costing.CostingTools.GetItemRevisions(string.Empty, item.ItemCode);

                foreach (var rev in revs)
                {
                    // A new costing document is created for each revision; when Get returns false,
                    // that revision is skipped without a message.
                    IItemCosting itemCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemCosting);
                    if (itemCosting.Get(item.ItemCode, rev, costCategory))
                    {
                        itemCosting.Revaluate(item.NewCost, item.Warehouse);
                        // A nonzero Update result counts as failure: an error naming the item,
                        // revision and category is shown, and the loops continue with the next
                        // revision.
                        if (itemCosting.Update() != 0)
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_InventoryRevaluation_ItemCostingDataUpdateFailure", item.ItemCode, rev, costCategory);
                        }
                    }
                }
            }
        }
    }
}
