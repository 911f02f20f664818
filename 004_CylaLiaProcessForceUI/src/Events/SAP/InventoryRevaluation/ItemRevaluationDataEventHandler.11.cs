/*
 * Handles SAP Business One data events for form type 70001 so that standard prices in item costing
 * are refreshed after that form's document is added or updated. The before-add and before-update
 * handlers call ItemRevaluationDataExtractor.Extract on the form and keep its result in the
 * inherited status field; if extraction throws, the save is cancelled. The matching after handlers
 * act only when status is true and the extractor holds data under the form's UID. They then pass
 * Revaluate to AEJobManager.ExecuteIfJobIsDisabled under a named job. Each after handler clears
 * status, so it relies on the before handler having run first.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using CylaLia.ProcessForce.API.Documents._Costing_.Synchronization;
using CylaLia.Core.AppEngine.Jobs;
using CylaLia.Core.Connection;
using CylaLia.Core.Events.EventArguments;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
    [EnableEvent("70001")]
    class ItemRevaluationDataEventHandler : ApplicationDataEvent
    {
        public ItemRevaluationDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddBefore(ref businessObjectInfo);
            try
            {
                status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
            }
            catch (Exception ex)
            {
                // Clearing status keeps the after handler from revaluating, and turning off
                // bubbling stops the add itself.
                status = false;
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);
            try
            {
                // Both checks are needed: status shows this save's extraction succeeded, and the
                // form UID key shows the extractor holds data for this form.
                if (status && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                {
                    // A ref parameter cannot be captured by a lambda, so the key is copied into a
                    // local first.
                    var objectKey = businessObjectInfo.ObjectKey;
                    AEJobManager.ExecuteIfJobIsDisabled(string.Empty, "ProcessForce", "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob", () => Revaluate(objectKey), true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Status is reset even after an error, so a later save must pass through a before
                // handler again.
                status = false;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateBefore(ref businessObjectInfo);
            try
            {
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
            base.OnFormDataUpdateAfter(ref businessObjectInfo);
            try
            {
                if (status && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                {
                    var objectKey = businessObjectInfo.ObjectKey;
                    AEJobManager.ExecuteIfJobIsDisabled(string.Empty, "ProcessForce", "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob", () => Revaluate(objectKey), true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                status = false;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from form type 70001 reach the handlers above.
            return businessObjectInfo.FormTypeEx == "70001";
        }

        private void Revaluate(string objectKey)
        {
            var inventoryRevaluationDocEntry = GetInventoryRevaluationDocEntry(objectKey);
            // A zero entry means the key was empty, had no DocEntry element or could not be
            // parsed, so nothing is updated.
            if (inventoryRevaluationDocEntry == 0) { return; }
            var revaluationResult = ItemCostingUpdater.UpdateStandardPriceInItemCostingAfterInventoryRevaluation(string.Empty, inventoryRevaluationDocEntry, string.Empty);
            if (revaluationResult.Success)
            {
                ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_CostingDataUpdateSuccess"));
            }
            else
            {
                var error = revaluationResult.Errors.FirstOrDefault().Message;
                ConnectionHolder.Application.MessageBox($"{error}");
                // The throw is caught by the calling after handler, which logs the error and shows
                // it in the status bar.
                throw new Exception(error);
            }
        }

        private int GetInventoryRevaluationDocEntry(string objectKey)
        {
            var docEntry = 0;
            try
            {
                if (!string.IsNullOrEmpty(objectKey))
                {
                    // The object key is XML; a key such as <DocEntry>15</DocEntry> yields 15 from
                    // the first DocEntry element found.
                    var docEntryElement = XDocument.Parse(objectKey).Descendants("DocEntry").FirstOrDefault();
                    if (docEntryElement != null)
                    {
                        docEntry = Convert.ToInt32(docEntryElement.Value);
                    }
                }
            }
            catch (Exception) { }

            return docEntry;
        }
    }
}
