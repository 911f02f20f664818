/*
 * Updates item costing standard prices after an inventory revaluation (form type 70001) is added
 * or updated. Each before-save event runs ItemRevaluationDataExtractor on the current form and
 * stores the result in the shared status field, and an exception cancels the save. Each after-save
 * event checks that flag and the extractor's per-form data, reads DocEntry from the object key XML
 * and hands it to ItemCostingUpdater through AEJobManager.ExecuteIfJobIsDisabled with the job
 * name. The flag is cleared after every after-save pass.
 */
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
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
    [EnableEvent("70001")]
    internal class ItemRevaluationDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Carries the extractor result from a before-save event to the after-save event of the
        /// same save, so both events must run on this handler instance in that order.
        /// </summary>
        private bool status;

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.ExtractRevaluationData(businessObjectInfo);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.RevaluateAfterSave(businessObjectInfo);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.ExtractRevaluationData(businessObjectInfo);
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.RevaluateAfterSave(businessObjectInfo);
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Accepts only form type "70001", the same type named in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "70001";
        }

        private void ExtractRevaluationData(PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A false result, like an exception, means the after-save step does nothing.
                status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
            }
            catch (Exception ex)
            {
                status = false;
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // Turning bubbling off in a before event stops the add or update from going ahead,
                // so a failed extraction blocks the save.
                base.SetBubbleEvent(false);
            }
        }

        private void RevaluateAfterSave(PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Both checks are needed: the flag shows extraction succeeded for this save, and
                // RevaluationData is keyed by FormUID, so a form with no extracted rows is
                // skipped.
                if (status && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                {
                    // Copied into a local so the lambda captures the key string itself, not the
                    // event object.
                    string objectKey = businessObjectInfo.ObjectKey;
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
                // Reset in finally, so a true left by one save cannot trigger an update on a later
                // save whose extraction was skipped or failed.
                status = false;
            }
        }

        private void Revaluate(string objectKey)
        {
            int inventoryRevaluationDocEntry = GetInventoryRevaluationDocEntry(objectKey);
            // Zero means the key was empty, unparsable or had no DocEntry element, so there is no
            // document to update from.
            if (inventoryRevaluationDocEntry == 0)
            {
                return;
            }

            Result result = ItemCostingUpdater.UpdateStandardPriceInItemCostingAfterInventoryRevaluation("", inventoryRevaluationDocEntry, "");
            if (result.Success)
            {
                ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_CostingDataUpdateSuccess"), 1, "Ok", "", "");
                return;
            }

            string message = result.Errors.FirstOrDefault().Message;
            ConnectionHolder.Application.MessageBox(string.Format("{0}", message), 1, "Ok", "", "");
            // The first error is shown in a message box, then rethrown so RevaluateAfterSave logs
            // it and repeats it in the status bar.
            throw new Exception(message);
        }

        private int GetInventoryRevaluationDocEntry(string objectKey)
        {
            int inventoryRevaluationDocEntry = 0;
            try
            {
                if (!string.IsNullOrEmpty(objectKey))
                {
                    XDocument document = XDocument.Parse(objectKey);
                    // Takes the first DocEntry element at any depth, so a key holding DocEntry 15
                    // yields 15.
                    XElement docEntryXelement = document.Descendants("DocEntry").FirstOrDefault();
                    if (docEntryXelement != null)
                    {
                        inventoryRevaluationDocEntry = Convert.ToInt32(docEntryXelement.Value);
                    }
                }
            }
            catch (Exception)
            {
            }

            // Any parse or conversion error is swallowed above, leaving 0 as the "not found"
            // result.
            return inventoryRevaluationDocEntry;
        }

        public ItemRevaluationDataEventHandler()
            : base()
        {

        }

        /// <summary>
        /// For each extracted row of the form, walks every revision of its item, loads the costing
        /// record for item, revision and category, applies the new cost to the row's warehouse and
        /// saves it.
        /// </summary>
        private void Revaluate(string formUid, string costCategory)
        {
            foreach (var data in ItemRevaluationDataExtractor.RevaluationData[formUid])
            {
                foreach (var revisionNo in API.Documents.Costing.CostingTools.GetItemRevisions(string.Empty, data.ItemCode))
                {
                    IItemCosting itemCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemCosting);
                    // Revisions without a costing record in this category are skipped.
                    if (itemCosting.Get(data.ItemCode, revisionNo, costCategory))
                    {
                        itemCosting.Revaluate(data.NewCost, data.Warehouse);
                        // A non-zero Update result counts as failure; the error is shown and the
                        // loops go on with the next revision.
                        if (itemCosting.Update() != 0)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_InventoryRevaluation_ItemCostingDataUpdateFailure", data.ItemCode, revisionNo, costCategory);
                        }
                    }
                }
            }
        }
    }
}
