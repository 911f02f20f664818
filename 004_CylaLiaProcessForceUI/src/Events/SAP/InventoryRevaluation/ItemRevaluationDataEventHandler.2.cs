/*
 * Reacts to adds and updates on forms of type "70001". Each Before event asks
 * ItemRevaluationDataExtractor to read the form and keeps the outcome in the shared status flag;
 * the matching After event reads that flag. If extraction succeeded and the extractor holds data
 * for the form, the After event loads the saved revaluation document. Unless the document's
 * U_CreatedByPF field is "Y", it hands Revaluate to AEJobManager under the standard-price costing
 * job name. Revaluate resolves the DocEntry from the XML object key and runs the item costing
 * update.
 */
using CylaLia.Core.AppEngine.Jobs;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents._Costing_.Synchronization;
using System;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
    /// <summary>
    /// Registered for form type "70001", the same value HandleEvent compares against.
    /// </summary>
    [EnableEvent("70001")]
    internal class ItemRevaluationDataEventHandler : ApplicationDataEvent
    {
        public ItemRevaluationDataEventHandler()
        {
        }

        /// <summary>
        /// On failure, the error is shown and logged, and SetBubbleEvent(false) cancels the add, so
        /// the After step never sees a failed extraction.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);             
            }
            catch (Exception ex)
            {
                status = false;
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Both conditions must hold: the Before step succeeded, and the extractor kept
                // data under this form's UID.
                if (status == true && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                {
                    string objectKey = businessObjectInfo.ObjectKey;

                    var revaluation = (SAPbobsCOM.MaterialRevaluation)ConnectionHolder.GetCompany("").GetBusinessObject(SAPbobsCOM.BoObjectTypes.oMaterialRevaluation);
                    // If the key cannot be parsed, DocEntry is 0 and the lookup is made with that
                    // value.
                    revaluation.GetByKey(GetInventoryRevaluationDocEntry(objectKey));
                    // Documents whose U_CreatedByPF field is "Y" are skipped, so they never
                    // trigger the costing update.
                    if (revaluation.UserFields.Fields.Item("U_CreatedByPF").Value != "Y")
                        AEJobManager.ExecuteIfJobIsDisabled(string.Empty, "ProcessForce", "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob", () => Revaluate(objectKey), true);
                }
            }
            catch (Exception ex)
            {
                // Errors are only reported here; the document has already been saved.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // The flag is cleared after every After event, so a later event without a fresh
                // Before step cannot reuse a stale success.
                status = false;
            }
        }

        /// <summary>
        /// Same extraction and cancel-on-error path as the add case.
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
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Mirrors the add-after logic for updated documents.
                if (status == true && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                {
                    string objectKey = businessObjectInfo.ObjectKey;

                    var revaluation = (SAPbobsCOM.MaterialRevaluation)ConnectionHolder.GetCompany("").GetBusinessObject(SAPbobsCOM.BoObjectTypes.oMaterialRevaluation);
                    revaluation.GetByKey(GetInventoryRevaluationDocEntry(objectKey));
                    if (revaluation.UserFields.Fields.Item("U_CreatedByPF").Value != "Y")
                        AEJobManager.ExecuteIfJobIsDisabled(string.Empty, "ProcessForce", "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob", () => Revaluate(objectKey), true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Resets the flag for the next Before/After pair.
                status = false;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from form type "70001" are handled.
            return businessObjectInfo.FormTypeEx == "70001";
        }

        private void Revaluate(string objectKey)
        {
            var docEntry = GetInventoryRevaluationDocEntry(objectKey);
            // A DocEntry of 0 means the key was missing or unreadable, so nothing is updated.
            if (docEntry == 0) return;
            var result = ItemCostingUpdater.UpdateStandardPriceInItemCostingAfterInventoryRevaluation("", docEntry, "");
            if (result.Success)
            {
                // On success, a translated confirmation is shown in a message box.
                ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_CostingDataUpdateSuccess"), 1, "Ok", "", "");
                return;
            }
            else
            {
                // The first error's message is shown and then thrown, so the caller's catch logs
                // it and puts it on the status bar.
                var errMessage = result.Errors.FirstOrDefault().Message;
                ConnectionHolder.Application.MessageBox(errMessage ?? "", 1, "Ok", "", "");
                throw new Exception(errMessage);
            }
        }

        /// <summary>
        /// Parses the object key as XML and reads the first DocEntry element. For example, a key
        /// containing &lt;DocEntry&gt;15&lt;/DocEntry&gt; gives 15.
        /// </summary>
        private Int32 GetInventoryRevaluationDocEntry(string objectKey)
        {
            var DocEntry = 0;
            try
            {
                if (!string.IsNullOrEmpty(objectKey))
                {
                    var element = XDocument.Parse(objectKey).Descendants("DocEntry");
                    var docEntryXElement = element.FirstOrDefault();
                    if (docEntryXElement != null)
                        DocEntry = Convert.ToInt32(docEntryXElement.Value);
                }
            }
            catch (Exception) { }
            // Returns 0 for an empty key, a missing element, or any parse or conversion failure,
            // because the catch above swallows the exception.
            return DocEntry;
        }
    }
}
