/*
 * Hooks saving of form type 70001 so that, once the document is added or updated, standard prices
 * in item costing are refreshed from that document. The Before handlers run
 * ItemRevaluationDataExtractor.Extract on the open form and keep its result in status. If
 * extraction throws, they show and register the error and cancel the save with
 * SetBubbleEvent(false). The After handlers act only when status is true and the extractor holds
 * data for this form's UID. They then pass the saved document's key to Revaluate through
 * AEJobManager, and always clear status.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms.Base;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents._Costing_.Synchronization;
using System;
using System.Linq;
using System.Xml.Linq;
using CylaLia.Core.AppEngine.Jobs;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
    /// <summary>
    /// The same form type is checked again in HandleEvent.
    /// </summary>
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
                status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
            }
            catch (Exception ex)
            {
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
                // status comes from the Before handler of the same save, and the RevaluationData
                // key check ties the update to data extracted for this exact form.
                if (status && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                {
                    // Copied into a local because a lambda cannot capture the ref parameter
                    // businessObjectInfo.
                    string objectKey = businessObjectInfo.ObjectKey;
                    // Revaluate is only handed over as an action tied to this job name; whether it
                    // runs here is decided by ExecuteIfJobIsDisabled.
                    AEJobManager.ExecuteIfJobIsDisabled(string.Empty, "ProcessForce", "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob", () =>
                    {
                        Revaluate(objectKey);
                    }, true);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Cleared in finally so a failed or skipped update never leaves a true value for
                // the next save.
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
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (status && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                {
                    string objectKey = businessObjectInfo.ObjectKey;
                    AEJobManager.ExecuteIfJobIsDisabled(string.Empty, "ProcessForce", "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob", () =>
                    {
                        Revaluate(objectKey);
                    }, true);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
            var docEntry = GetInventoryRevaluationDocEntry(objectKey);
            // Zero means the key was empty, had no DocEntry, or failed to parse; nothing is
            // updated and no message is shown.
            if (docEntry == 0)
            {
                return;
            }

            var result = ItemCostingUpdater.UpdateStandardPriceInItemCostingAfterInventoryRevaluation(string.Empty, docEntry, string.Empty);
            if (result.Success)
            {
                ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_CostingDataUpdateSuccess"));
            }
            else
            {
                // On failure the first error is shown, then rethrown as an exception so the
                // caller's catch also registers it.
                var exceptionMessage = result.Errors.FirstOrDefault().Message;
                ConnectionHolder.Application.MessageBox($"{exceptionMessage}");
                throw new Exception(exceptionMessage);
            }
        }

        private int GetInventoryRevaluationDocEntry(string objectKey)
        {
            var docEntry = 0;

            try
            {
                if (!string.IsNullOrEmpty(objectKey))
                {
                    // The key is XML; Descendants finds DocEntry at any depth and the first match
                    // wins, e.g. <DocumentParams><DocEntry>15</DocEntry></DocumentParams> gives
                    // 15.
                    var element = XDocument.Parse(objectKey).Descendants("DocEntry").FirstOrDefault();

                    if (element != null)
                    {
                        // Non-numeric text makes Convert.ToInt32 throw, which the catch below
                        // swallows, so the method returns 0.
                        docEntry = Convert.ToInt32(element.Value);
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return docEntry;
        }
    }
}
