/*
 * Hooks SAP form data events for form type 70001 so that item costing follows an inventory
 * revaluation. Each Before handler (add or update) runs ItemRevaluationDataExtractor.Extract on
 * the form and keeps the result in the status flag. The matching After handler continues only when
 * that flag is set and the extractor holds data for the same FormUID. It then passes Revaluate,
 * along with the job name, to AEJobManager.ExecuteIfJobIsDisabled. Revaluate reads DocEntry from
 * the saved object key and asks ItemCostingUpdater to update standard prices. The flag links each
 * Before call to its After call and is cleared in every After handler.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using CylaLia.Core.AppEngine.Jobs;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents._Costing_.Synchronization;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
    /// <summary>
    /// HandleEvent checks the same form type again for each event.
    /// </summary>
    [EnableEvent("70001")]
    internal class ItemRevaluationDataEventHandler : ApplicationDataEvent
    {
        public ItemRevaluationDataEventHandler()
        {
        }

        /// <summary>
        /// On failure the error goes to the status bar and the error register, and
        /// SetBubbleEvent(false) asks SAP to stop the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
            }
            catch (Exception ex)
            {
                // Clearing the flag makes the After handler skip the costing update.
                status = false;
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Both checks are needed: a successful extraction, and revaluation data stored
                // under this form's UID.
                if (!status || !ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                    return;

                // Copied to a local because C# does not allow a ref parameter to be used inside
                // the lambda below.
                var objectKey = businessObjectInfo.ObjectKey;
                AEJobManager.ExecuteIfJobIsDisabled(string.Empty,
                    "ProcessForce",
                    "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob",
                    () => Revaluate(objectKey), true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Reset even after errors or an early return, so the next save must pass
                // extraction again.
                status = false;
            }
        }

        /// <summary>
        /// Same as the add path, but for updates of an existing revaluation document.
        /// </summary>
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

        /// <summary>
        /// Same flow as OnFormDataAddAfter, including resetting the flag in finally.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (!status || !ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                    return;

                var objectKey = businessObjectInfo.ObjectKey;
                AEJobManager.ExecuteIfJobIsDisabled(string.Empty,
                    "ProcessForce",
                    "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob",
                    () => Revaluate(objectKey), true);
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

        /// <summary>
        /// Accepts only events whose FormTypeEx is "70001".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var allow = businessObjectInfo.FormTypeEx == "70001";
            return allow;
        }

        private void Revaluate(string objectKey)
        {
            var docEntry = GetInventoryRevaluationDocEntry(objectKey);
            // A DocEntry of 0 means the key could not be read, so the update is skipped without a
            // message.
            if (docEntry == 0)
                return;

            var updateResult = ItemCostingUpdater.UpdateStandardPriceInItemCostingAfterInventoryRevaluation("", docEntry, "");
            if (updateResult.Success)
            {
                ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_CostingDataUpdateSuccess"), 1, "Ok");
                return;
            }

            // On failure, only the first error is shown, and it is rethrown so the caller's catch
            // can log it.
            var errorMessage = updateResult.Errors.FirstOrDefault().Message;
            ConnectionHolder.Application.MessageBox($"{errorMessage}", 1, "Ok");
            throw new Exception(errorMessage);
        }

        /// <summary>
        /// Searches the XML object key at any depth and uses the first DocEntry element. For
        /// example, a key containing &lt;DocEntry&gt;15&lt;/DocEntry&gt; gives 15. Empty keys,
        /// malformed XML, a missing element or a non-numeric value all give 0, because any
        /// exception is swallowed.
        /// </summary>
        private int GetInventoryRevaluationDocEntry(string objectKey)
        {
            var docEntry = 0;
            try
            {
                if (!string.IsNullOrEmpty(objectKey))
                {
                    var element = XDocument.Parse(objectKey).Descendants("DocEntry").FirstOrDefault();
                    if (element != null)
                    {
                        docEntry = Convert.ToInt32(element.Value);
                    }
                }
            }
            catch (Exception)
            {
            }

            return docEntry;
        }
    }
}
