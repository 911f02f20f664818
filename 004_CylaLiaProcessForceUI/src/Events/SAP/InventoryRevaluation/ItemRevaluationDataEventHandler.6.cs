/*
 * Validates revaluation data when a form of type 70001 is added or updated and, once the document
 * is saved, updates standard prices in item costing for it. Each before-event runs
 * ItemRevaluationDataExtractor.Extract on the form and stores the result in the status flag. The
 * matching after-event acts only when that flag is true and RevaluationData holds an entry for the
 * form's UID. It then reads the DocEntry from the saved object's XML key and passes it to
 * ItemCostingUpdater, and the flag is always reset afterwards.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Framework;
using CylaLia.Core.UI.UI;
using CylaLia.ProcessForce.API.Documents._Costing_.Synchronization;
using CylaLia.ProcessForce.Models;
using NLog;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
    /// <summary>
    /// The attribute and HandleEvent both bind this handler to form type 70001.
    /// </summary>
    [EnableEvent("70001")]
    internal class ItemRevaluationDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {                
                status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
            }
            catch (Exception ex)
            {
                status = false;
                ConnectionHolder.Application.StatusBar.SetText($"{ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // An extraction failure is shown on the status bar and logged, and false is passed
                // to SetBubbleEvent, which in UI API before-events is the way an add is refused.
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The flag says extraction passed, while the RevaluationData key ties that data to
                // this form's UID.
                if (status && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                {
                    // A lambda cannot capture a ref parameter, so the key is copied to a local
                    // first.
                    var objectKey = businessObjectInfo.ObjectKey;
                    // Exceptions thrown inside Revaluate reach the catch below, which logs them
                    // and shows them on the status bar.
                    CylaLia.Core.AppEngine.Jobs.AEJobManager.ExecuteIfJobIsDisabled(string.Empty, "ProcessForce", "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob", () => Revaluate(objectKey), true);
                }
            }
            catch(Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                ConnectionHolder.Application.StatusBar.SetText($"{ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Resetting in finally means a failed or skipped run cannot leave a true flag for
                // the next add or update.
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
                ConnectionHolder.Application.StatusBar.SetText($"{ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // Same refusal as on add, applied to updates.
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
                    CylaLia.Core.AppEngine.Jobs.AEJobManager.ExecuteIfJobIsDisabled(string.Empty, "ProcessForce", "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob", () => Revaluate(objectKey), true);
                }
            }
            catch(Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                ConnectionHolder.Application.StatusBar.SetText($"{ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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

        void Revaluate(string objectKey)
        {
            var docEntry = GetInventoryRevaluationDocEntry(objectKey);
            // A DocEntry of 0 means the key was empty, had no DocEntry element, or could not be
            // parsed, so nothing is updated.
            if (docEntry == 0)
                return;

            var result =  ItemCostingUpdater.UpdateStandardPriceInItemCostingAfterInventoryRevaluation(String.Empty, docEntry, String.Empty);
            if (result.Success)
                CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_CostingDataUpdateSuccess"), 1, "Ok");
            else
            {
                // On failure the first error's message is shown and then thrown, so the calling
                // after-event also logs it.
                var errorMessage =  result.Errors.FirstOrDefault().Message;
                CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(errorMessage ?? "", 1, "Ok");
                throw new Exception(errorMessage);

            }
        }
        int GetInventoryRevaluationDocEntry(string objectKey)
        {
            int docEntry = 0;
            try
            {
                if (!string.IsNullOrEmpty(objectKey))
                {
                    // Descendants finds DocEntry at any depth; for a key such as
                    // <DocumentParams><DocEntry>42</DocEntry></DocumentParams> the text "42"
                    // becomes 42.
                    var keychunks = XDocument.Parse(objectKey).Descendants("DocEntry").FirstOrDefault();
                    if (keychunks != null)
                    {
                        docEntry = Convert.ToInt32(keychunks.Value);
                    }
                }
            }
            catch (Exception)
            {
            }
            // Any parse or conversion error is swallowed, so the result stays 0.
            return docEntry;
        }

    }
}
