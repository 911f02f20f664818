/*
 * Runs a standard-price update in item costing after an inventory revaluation document is added or
 * updated on form type "70001". Each Before handler asks ItemRevaluationDataExtractor to read the
 * current form and stores the outcome in the inherited status field. The matching After handler
 * reads that field and checks that the extractor holds data for the form's FormUID. When both
 * hold, it passes Revaluate to AEJobManager.ExecuteIfJobIsDisabled under the named ProcessForce
 * job. Revaluate reads the DocEntry from the saved object's XML key and calls ItemCostingUpdater.
 */
using CylaLia.Core;
using CylaLia.Core.AppEngine.Jobs;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents._Costing_.Synchronization;
using SAPbouiCOM;
using System;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
    /// <summary>
    /// The event attribute and HandleEvent both name form type "70001".
    /// </summary>
    [EnableEvent("70001")]
    internal class ItemRevaluationDataEventHandler : ApplicationDataEvent
    {
        public ItemRevaluationDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Extract's boolean result decides whether the After handler runs the costing
                // update.
                status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
            }
            catch (Exception ex)
            {
                // A failed extraction clears the flag so the After handler skips the update.
                status = false;
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterError(ex.Message, true, ex);

                // Passing false to SetBubbleEvent marks the event as not to be passed on after the
                // extraction error.
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The update needs both the flag from the Before handler and extracted data keyed
                // by this form's FormUID.
                if (status && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                {
                    // The key is copied to a local before the lambda captures it, so Revaluate
                    // receives the value from this event.
                    var objectKey = businessObjectInfo.ObjectKey;

                    AEJobManager.ExecuteIfJobIsDisabled(
                        string.Empty,
                        "ProcessForce",
                        "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob",
                        () => Revaluate(objectKey), true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown from Revaluate, including a failed costing update, are logged
                // here and shown on the status bar.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Clearing the flag in finally keeps a stale true from triggering an update on a
                // later, unrelated After event.
                status = false;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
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
            try
            {
                if (status && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                {
                    var objectKey = businessObjectInfo.ObjectKey;

                    AEJobManager.ExecuteIfJobIsDisabled(
                        string.Empty,
                        "ProcessForce",
                        "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob",
                        () => Revaluate(objectKey), true);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "70001";

        private void Revaluate(string objectKey)
        {
            // A DocEntry of 0 means the key was empty, had no DocEntry element or could not be
            // parsed, so nothing is updated.
            var docEntry = GetInventoryRevaluationDocEntry(objectKey);

            if (docEntry == 0)
            {
                return;
            }

            var result = ItemCostingUpdater.UpdateStandardPriceInItemCostingAfterInventoryRevaluation("", docEntry, "");

            if (result.Success)
            {
                ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_CostingDataUpdateSuccess"));
            }
            else
            {
                // On failure, the first error's message is shown in a message box and then
                // rethrown for the caller's catch block.
                var errorMessage = result.Errors.FirstOrDefault().Message;
                ConnectionHolder.Application.MessageBox(errorMessage ?? "");
                throw new Exception(errorMessage);
            }
        }

        /// <summary>
        /// Parses ObjectKey as XML and returns the first DocEntry element's value, e.g. a key
        /// containing &lt;DocEntry&gt;42&lt;/DocEntry&gt; gives 42.
        /// </summary>
        private int GetInventoryRevaluationDocEntry(string objectKey)
        {
            int docEntry = 0;

            try
            {
                if (!string.IsNullOrEmpty(objectKey))
                {
                    var key = XDocument.Parse(objectKey);

                    var node = key.Descendants("DocEntry").FirstOrDefault();

                    if (node != null)
                        docEntry = Convert.ToInt32(node.Value);
                }
            }
            catch (Exception) { }

            return docEntry;
        }
    }
}
