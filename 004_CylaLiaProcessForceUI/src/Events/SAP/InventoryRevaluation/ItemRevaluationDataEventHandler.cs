/*
 * Hooks the add and update events of form type 70001 and recalculates item costing from the saved
 * document. Each Before handler runs ItemRevaluationDataExtractor.Extract on the form and stores
 * the outcome in the inherited status field. The matching After handler reads that field and
 * continues only if the extractor also holds data under the form's UID. It then loads the saved
 * document by the DocEntry parsed from the event's object key. It skips documents whose
 * U_CreatedByPF field is "Y", and otherwise passes Revaluate to AEJobManager. Each After handler
 * resets status, so every save needs a fresh Before pass.
 */
using CylaLia.Core;
using CylaLia.Core.AppEngine.Jobs;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventHandlers.ApplicationDataAndMenu;
using CylaLia.ProcessForce.API.Documents._Costing_.Synchronization;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
    /// <summary>
    /// The form type here must match the check in HandleEvent, or events are hooked but then
    /// filtered out.
    /// </summary>
    [EnableEvent("70001")]
    [Log]
    internal class ItemRevaluationDataEventHandler : ApplicationDataEvent
    {
        public ItemRevaluationDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The After handler trusts this flag, so a false result stops the costing update
                // for this save.
                status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
            }
            catch (System.Exception ex)
            {
                status = false;

                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterError(ex.Message, true, ex);

                // Asks the base class to clear BubbleEvent, which stops the add when the
                // extraction throws.
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            MaterialRevaluation materialRevaluation = null;
            try
            {

                // Both checks are needed: status shows the Before step succeeded, and the
                // dictionary lookup shows data was extracted for this form.
                if (status && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                {
                    string objectKey = businessObjectInfo.ObjectKey;
                    materialRevaluation = (MaterialRevaluation)ConnectionHolder.GetCompany().GetBusinessObject(BoObjectTypes.oMaterialRevaluation);

                    // If the key cannot be parsed, this asks for DocEntry 0; the return value of
                    // GetByKey is not checked.
                    materialRevaluation.GetByKey(GetInventoryRevaluationDocEntry(objectKey));

                    // A document with this field set to "Y" is left alone, so its costing is not
                    // updated a second time.
                    if (materialRevaluation.UserFields.Fields.Item("U_CreatedByPF").Value == "Y")
                    {
                        return;
                    }

                    // The lambda captures objectKey, so Revaluate parses the DocEntry again from
                    // the same XML key.
                    AEJobManager.ExecuteIfJobIsDisabled(string.Empty, "ProcessForce", "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob", () => { Revaluate(objectKey);});
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // The finally block also runs after the early return above, so status is cleared
                // and the COM object released on every path.
                status = false;
                if (materialRevaluation != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(materialRevaluation);
                }
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Same extraction as for an add; an update is handled just like a new document.
                status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
            }
            catch (System.Exception ex)
            {
                status = false;

                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterError(ex.Message, true, ex);

                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            MaterialRevaluation materialRevaluation = null;
            try
            {
                if (status && ItemRevaluationDataExtractor.RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                {
                    string objectKey = businessObjectInfo.ObjectKey;
                    materialRevaluation = (MaterialRevaluation)ConnectionHolder.GetCompany().GetBusinessObject(BoObjectTypes.oMaterialRevaluation);

                    materialRevaluation.GetByKey(GetInventoryRevaluationDocEntry(objectKey));

                    if (materialRevaluation.UserFields.Fields.Item("U_CreatedByPF").Value == "Y")
                    {
                        return;
                    }

                    AEJobManager.ExecuteIfJobIsDisabled(string.Empty, "ProcessForce", "UpdateStandardPriceInItemCostingAfterInventoryRevaluationJob", () => { Revaluate(objectKey); });
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                status = false;
                if (materialRevaluation != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(materialRevaluation);
                }
            }
        }

        /// <summary>
        /// Lets through only events from form type 70001; events from other forms are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "70001";
        }

        private void Revaluate(string objectKey)
        {
            int invRevaluationDocEntry = GetInventoryRevaluationDocEntry(objectKey);

            // 0 means the key was empty, could not be parsed, or had no DocEntry element, so there
            // is nothing to revaluate.
            if (invRevaluationDocEntry == 0)
            {
                return;
            }

            Result result = ItemCostingUpdater.UpdateStandardPriceInItemCostingAfterInventoryRevaluation(string.Empty, invRevaluationDocEntry);

            if (result.Success)
            {
                ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_CostingDataUpdateSuccess"));
            }
            else
            {
                string errorText = result.Errors.FirstOrDefault().Message;
                ConnectionHolder.Application.MessageBox(errorText ?? string.Empty);

                // The thrown exception reaches the calling After handler's catch, which logs it
                // and shows it in the status bar after the message box.
                throw new System.Exception(errorText);
            }
        }

        /// <summary>
        /// Reads the first DocEntry element anywhere in the object key XML; for a key containing
        /// &lt;DocEntry&gt;15&lt;/DocEntry&gt; it returns 15. Any parse or conversion error is
        /// swallowed and gives 0.
        /// </summary>
        private int GetInventoryRevaluationDocEntry(string objectKey)
        {
            int retVal = 0;

            try
            {
                if(!string.IsNullOrEmpty(objectKey))
                {
                    XElement xElement = XDocument.Parse(objectKey).Descendants("DocEntry").FirstOrDefault();

                    if (xElement != null)
                    {
                        retVal = Convert.ToInt32(xElement.Value);
                    }
                }
            }
            catch (System.Exception) { }

            return retVal;
        }
    }
}
