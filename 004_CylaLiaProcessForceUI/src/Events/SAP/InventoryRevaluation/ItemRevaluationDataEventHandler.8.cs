/*
 * Handles adding and updating data on form type 70001. Before the save, it runs the revaluation
 * data extractor on the form and keeps the result in the shared status flag. If extraction fails,
 * it shows and logs the error and stops the event. After the save, if that flag is set and the
 * extractor holds data for the form's UID, it passes a standard-price update to
 * AEJobManager.ExecuteIfJobIsDisabled under a named job. Each after handler clears the flag, so
 * the update needs a successful before call for the same save.
 */
using CylaLia.Core.AppEngine.Jobs;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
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
    /// Registers the handler for form type 70001, and HandleEvent checks the same value on each
    /// event.
    /// </summary>
    [EnableEvent("70001")]
    class ItemRevaluationDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemRevaluationDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // If extraction returns false or throws, status stays false, and the matching
                // after handler then skips the update.
                status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
            }
            catch (Exception ex)
            {
                status = false;
                Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterError(ex.Message, logToFile: true, exception: ex);
                // Clearing the bubble event stops the add from going ahead once extraction has
                // failed.
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Both checks are needed: status shows this save passed extraction, and the
                // FormUID key shows the extractor stored data for this very form.
                if (status && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                {
                    // A ref parameter cannot be captured by a lambda, so the key is copied to a
                    // local first.
                    var objectKey = businessObjectInfo.ObjectKey;
                    AEJobManager.ExecuteIfJobIsDisabled(
                            string.Empty,
                            "ProcessForce",
                            "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob",
                            () => Revaluate(objectKey));
                }
            }
            catch (Exception ex)
            {
                // Errors here come after the document is saved, including the one Revaluate
                // rethrows, so they are only logged and shown and do not cancel anything.
                ExceptionHandler.RegisterError(ex.Message, logToFile: true, exception: ex);
                Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Resetting in finally means a later after event cannot reuse a flag left by an
                // earlier before event.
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
                Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterError(ex.Message, logToFile: true, exception: ex);
                // Stops the update from going ahead, as on the add path.
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Same gate as the add path: a successful extraction for this save and stored data
                // for this form.
                if (status && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                {
                    var objectKey = businessObjectInfo.ObjectKey;
                    AEJobManager.ExecuteIfJobIsDisabled(
                            string.Empty,
                            "ProcessForce",
                            "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob",
                            () => Revaluate(objectKey));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, logToFile: true, exception: ex);
                Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                status = false;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // FormTypeEx is a string, so the comparison is against the text "70001".
            return businessObjectInfo.FormTypeEx == "70001";
        }

        private void Revaluate(string objectKey)
        {
            var docEntry = GetInventoryRevaluationDocEntry(objectKey);
            // A zero entry means the key could not be read, so no costing update runs.
            if (docEntry == 0)
                return;
            var success = ItemCostingUpdater.UpdateStandardPriceInItemCostingAfterInventoryRevaluation("", docEntry, "");
            if (success.Success)
            {
                Connection.ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_CostingDataUpdateSuccess"));
                return;
            }
            else
            {
                // On failure only the first error's message is shown, then rethrown so the after
                // handler's catch logs it.
                var ex = success.Errors.FirstOrDefault().Message;
                Connection.ConnectionHolder.Application.MessageBox($"{ex}");
                throw new Exception(ex);
            }


        }

        private int GetInventoryRevaluationDocEntry(string objectKey)
        {
            int docEntry = 0;
            try
            {
                // For example, a key whose DocEntry element holds 42 gives 42. A key that is
                // empty, is not XML, lacks DocEntry or holds non-numeric text gives 0, because the
                // empty catch swallows parse and conversion errors.
                if (!string.IsNullOrEmpty(objectKey))
                {
                    var xDoc = XDocument.Parse(objectKey);
                    var xElement = xDoc.Descendants("DocEntry").FirstOrDefault();
                    if (xElement != null)
                    {
                        docEntry = Convert.ToInt32(xElement.Value);
                    }
                }
            }
            catch (Exception) { }

            return docEntry;
        }


    }
}
