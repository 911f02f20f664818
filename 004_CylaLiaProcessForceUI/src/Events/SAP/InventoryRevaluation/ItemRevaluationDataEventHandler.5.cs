/*
 * Hooks SAP Business One form data events for form type 70001 so that, when a document on that
 * form is added or updated, its revaluation data is extracted before the save and the standard
 * price in item costing is updated after it. The Before handlers set the shared status flag from
 * ItemRevaluationDataExtractor.Extract and cancel the save on error. The After handlers act only
 * if that flag is set and the extractor holds data for the form's UID, and they always clear the
 * flag. Revaluate reads the DocEntry from the object key XML, calls ItemCostingUpdater and shows
 * the outcome in a message box.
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
using CylaLia.Core.UI.Navigation.NavigationEntries;
using CylaLia.ProcessForce.API.Documents._Costing_.Synchronization;
using CylaLia.ProcessForce.API.Extensions.System;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
    [EnableEvent("70001")]
    internal class ItemRevaluationDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
            }
            catch (Exception e)
            {
                status = false;
                ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterError(e.Message, true, e);
                // Setting BubbleEvent to false stops the SAP client from carrying out the add, so
                // no document is saved without extracted data.
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Both conditions are needed: status shows that this add passed extraction, and
                // the dictionary key ties the data to this form instance.
                if (status && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                {
                    // The key is copied to a local because a lambda cannot capture the ref
                    // parameter businessObjectInfo.
                    var objectKey = businessObjectInfo.ObjectKey;
                    // Revaluate runs only as the callback given to ExecuteIfJobIsDisabled with
                    // this job name, so whether it runs here is decided by that call.
                    AEJobManager.ExecuteIfJobIsDisabled(string.Empty, "ProcessForce", "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob", () =>
                    {
                        Revaluate(objectKey);
                    }, true);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Clearing the flag in finally keeps a stale true from a failed or skipped add
                // from leaking into the next save on this handler.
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
                ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterError(e.Message, true, e);
                // As on add, a failed extraction cancels the update before it is written.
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
                    AEJobManager.ExecuteIfJobIsDisabled(string.Empty, "ProcessForce", "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob", () =>
                    {
                        Revaluate(objectKey);
                    }, true);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                status = false;
            }
        }

        /// <summary>
        /// Limits these handlers to business object events whose form type is 70001, matching the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "70001";
        }

        private void Revaluate(string objectKey)
        {
            var docEntry = GetInventoryRevaluationDocEntry(objectKey);

            // A DocEntry of 0 means the key held no usable DocEntry, so nothing is updated and no
            // message is shown.
            if (docEntry == 0)
                return;

            var result = ItemCostingUpdater.UpdateStandardPriceInItemCostingAfterInventoryRevaluation("", docEntry, "");
            if (result.Success)
            {
                ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_CostingDataUpdateSuccess"));
            }
            else
            {
                // On failure the first error's message is shown and then thrown, so the After
                // handler's catch registers it and repeats it on the status bar.
                var error = result.Errors.FirstOrDefault().Message;
                ConnectionHolder.Application.MessageBox(error ?? "");
                throw new Exception(error);
            }
        }

        private int GetInventoryRevaluationDocEntry(string objectKey)
        {
            int docEntry = 0;
            try
            {
                if (!string.IsNullOrEmpty(objectKey))
                {
                    // For example, a key of
                    // <DocumentParams><DocEntry>15</DocEntry></DocumentParams> yields 15.
                    // Malformed XML or a non-numeric value ends in the empty catch and returns 0.
                    var query = XDocument.Parse(objectKey).Descendants("DocEntry").FirstOrDefault();
                    if (query != null)
                    {
                        docEntry = Convert.ToInt32(query.Value);
                    }
                }
            }
            catch (Exception)
            { }

            return docEntry;
        }
    }
}
