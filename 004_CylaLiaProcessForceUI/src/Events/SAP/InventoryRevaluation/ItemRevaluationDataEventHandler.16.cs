/*
 * Keeps item costing records in line with a saved inventory revaluation. Before an add or update,
 * ItemRevaluationDataExtractor.Extract reads the form and its result is kept in status; if it
 * throws, the save is blocked and the error is reported. After the save, Revaluate runs if status
 * is true and the extractor holds data for this form UID. It applies each extracted line's new
 * cost and warehouse to the costing record of every revision of the item, under cost category
 * "000", and reports each update that fails. Each After event resets status, so it depends on its
 * own Before event having run first.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
    [EnableEvent("70001")]
    internal class ItemRevaluationDataEventHandler : ApplicationDataEvent
    {
        public ItemRevaluationDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The result is decided in the Before event so that the After event can check it.
                status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
            }
            catch (Exception ex)
            {
                status = false;
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // Turning off bubbling in a Before event cancels the save, so no After event runs
                // for this attempt.
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (status)
                {
                    // Extracted data is keyed by form UID. Forms with no entry are skipped, and
                    // several open forms do not mix.
                    if (ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                    {
                        // "000" is the only cost category this handler changes.
                        Revaluate(businessObjectInfo.FormUID, "000");
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Reset in finally, so a later event cannot reuse this result.
                status = false;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Works the same way as the add path, for updates to an existing document.
                status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
            }
            catch (Exception ex)
            {
                status = false;
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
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
                        // Uses the same "000" category as the add path.
                        Revaluate(businessObjectInfo.FormUID, "000");
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Reset here too, so each update needs a fresh Extract.
                status = false;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "70001";
        }

        private void Revaluate(string formUid, string costCategory)
        {
            // Indexing throws if the form UID has no entry. Both callers check ContainsKey first.
            foreach (ItemRevaluationData data in ItemRevaluationDataExtractor.RevaluationData[formUid])
            {
                // Every revision of the item is updated. An item with no revisions adds no work.
                var revisions = CostingTools.GetItemRevisions("", data.ItemCode);
                foreach (var revision in revisions)
                {
                    // A new costing document is created for each revision, so no state carries
                    // over between records.
                    IItemCosting itemCosting = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemCosting);
                    // A revision with no costing record in this category is skipped without a
                    // message.
                    if (itemCosting.Get(data.ItemCode, revision, costCategory))
                    {
                        itemCosting.Revaluate(data.NewCost, data.Warehouse);
                        // A non-zero result counts as failure. The message names the item,
                        // revision and category, and the loop goes on with the next revision.
                        if (itemCosting.Update() != 0)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_InventoryRevaluation_ItemCostingDataUpdateFailure", data.ItemCode, revision, costCategory);
                        }
                    }
                }
            }
        }
    }
}
