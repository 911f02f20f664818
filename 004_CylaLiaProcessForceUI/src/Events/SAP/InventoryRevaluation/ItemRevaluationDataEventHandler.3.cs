/*
 * Runs a costing update after a user adds or updates an inventory revaluation on form type 70001.
 * Before the save, each Before handler calls ItemRevaluationDataExtractor.Extract on the form and
 * stores the outcome in the shared status flag; if Extract throws, the save is cancelled. After
 * the save, the matching After handler reads status and the extractor's per-form data. For
 * documents not marked as created by ProcessForce, it passes Revaluate to AEJobManager. status is
 * cleared at the end of every After handler, so a Before handler must set it again for each save.
 */
using CylaLia.Core.AppEngine.Jobs;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using System;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
    using CylaLia.Core.UI.Attributes;
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// Registered for form type 70001, which HandleEvent also checks, so only that form's data
    /// events reach these handlers.
    /// </summary>
    [EnableEvent("70001")]
    [Log()]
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
            catch (Exception e)
            {
                // Clearing status here keeps the After handler from revaluating if the save is
                // somehow still completed.
                status = false;
                ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                // Returning false from the event stops the add, so a failed extraction blocks the
                // save.
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Both checks are needed: status shows that Extract succeeded for this save, and
                // the extractor must still hold data keyed by this form's UID.
                if (status && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                {
                    var objectKey = businessObjectInfo.ObjectKey;
                    var doc = (SAPbobsCOM.MaterialRevaluation)ConnectionHolder.GetCompany("").GetBusinessObject(SAPbobsCOM.BoObjectTypes.oMaterialRevaluation);
                    // The object key is XML, so the DocEntry is parsed out of it to load the saved
                    // document.
                    doc.GetByKey(GetInventoryRevaluationDocEntry(objectKey));
                    // Documents flagged "Y" in U_CreatedByPF are skipped, so no costing update is
                    // triggered for them.
                    if (doc.UserFields.Fields.Item("U_CreatedByPF").Value == "Y")
                        return;
                    // The lambda captures objectKey, so Revaluate can reparse it whenever
                    // AEJobManager runs it under the named job.
                    AEJobManager.ExecuteIfJobIsDisabled(string.Empty, "ProcessForce", "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob", () => Revaluate(objectKey), true);
                }
            }
            catch (Exception exception)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
                ConnectionHolder.Application.StatusBar.SetText(exception.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // The flag is reset even after an early return or an error, so a later save cannot
                // reuse a stale result.
                status = false;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
            }
            catch (Exception e)
            {
                status = false;
                ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Uses the same gate as the add path; an update goes through the same extraction
                // and job call.
                if (status && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                {
                    var objectKey = businessObjectInfo.ObjectKey;
                    var doc = (SAPbobsCOM.MaterialRevaluation)ConnectionHolder.GetCompany("").GetBusinessObject(SAPbobsCOM.BoObjectTypes.oMaterialRevaluation);
                    doc.GetByKey(GetInventoryRevaluationDocEntry(objectKey));
                    if (doc.UserFields.Fields.Item("U_CreatedByPF").Value == "Y")
                        return;
                    AEJobManager.ExecuteIfJobIsDisabled(string.Empty, "ProcessForce", "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob", () => Revaluate(objectKey), true);
                }
            }
            catch (Exception exception)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
                ConnectionHolder.Application.StatusBar.SetText(exception.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                status = false;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "70001";
        }

        private void Revaluate(string objectKey)
        {
            var docEntry = GetInventoryRevaluationDocEntry(objectKey);
            // A DocEntry of 0 means the key was missing, had no DocEntry element or could not be
            // parsed, so nothing is updated.
            if (docEntry == 0)
            {
                return;
            }

            var result = API.Documents._Costing_.Synchronization.ItemCostingUpdater.UpdateStandardPriceInItemCostingAfterInventoryRevaluation("", docEntry, "");

            if (result.Success)
            {
                ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_CostingDataUpdateSuccess"), 1, "Ok", "", "");
                return;
            }

            // On failure, only the first error's message is shown and rethrown.
            var errorMessage = result.Errors.FirstOrDefault().Message;
            ConnectionHolder.Application.MessageBox(errorMessage ?? "", 1, "Ok", "", "");
            // The exception reaches the calling After handler's catch, which logs it and shows it
            // on the status bar.
            throw new Exception(errorMessage);
        }

        private int GetInventoryRevaluationDocEntry(string objectKey)
        {
            int docEntry = 0;
            // Any parse or conversion error is swallowed, so the method returns 0 instead of
            // throwing.
            try
            {
                if (!string.IsNullOrEmpty(objectKey))
                {
                    // For a key such as <DocumentParams><DocEntry>15</DocEntry></DocumentParams>,
                    // the first DocEntry element is found and 15 is returned.
                    var entry = XDocument.Parse(objectKey).Descendants("DocEntry").FirstOrDefault();
                    if (entry != null)
                    {
                        docEntry = Convert.ToInt32(entry.Value);
                    }
                }
            }
            catch (Exception)
            { }

            return docEntry;
        }
    }
}
