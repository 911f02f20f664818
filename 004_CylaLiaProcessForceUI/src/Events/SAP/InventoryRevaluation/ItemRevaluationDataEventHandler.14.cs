/*
 * Runs follow-up cost updates when a form of type 70001 is added or updated. Each "Before" handler
 * calls ItemRevaluationDataExtractor.Extract on the form and keeps the result in the status field.
 * Each "After" handler calls Revaluate only if status is true and RevaluationData has an entry for
 * that form UID, then clears status. An After handler therefore relies on the matching Before
 * handler having run first on the same instance.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Forms.Combos;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Data.ProcessForce.Resources;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.API.Documents.Costing.ProductionOrderCosting;
using CylaLia.ProcessForce.API.Documents.ProductionOrders;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.UI.Forms.DataSources;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Routing.Scrap;
using CylaLia.ProcessForce.UI.Forms.Partials;
using CylaLia.ProcessForce.API.Core.Collections.SearchCriteria;
using ConsumedItemCostingData = CylaLia.Data.ProcessForce.Resources.ConsumedItemCostingData;
using OperationMaterialCost = CylaLia.ProcessForce.API.Documents.Routing.OperationMaterialCost;
using CylaLia.ProcessForce.API.Documents.Costing.OperationCosting;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.UI.Events.DocumentTransfer;
using Newtonsoft.Json;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Costing.ProductionOrderCosting.Common;
using CylaLia.ProcessForce.UI.Forms.ReportsNew.LineCosting;
using static CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation.ItemRevaluationDataExtractor;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
    /// <summary>
    /// The attribute and HandleEvent both name form type 70001, so the two must be changed
    /// together.
    /// </summary>
    [EnableEvent("70001")]
    class ItemRevaluationDataEventHandler : ApplicationDataEvent
    {
        public ItemRevaluationDataEventHandler() : base()
        {
        }

        /// <summary>
        /// A false result from Extract lets the add go ahead and only skips revaluation. An
        /// exception also cancels the add through SetBubbleEvent(false).
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
            }
            catch (System.Exception ex)
            {
                // Clearing status here means the After handler does nothing, even if that event
                // still arrives.
                this.status = false;
                Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Status is true only when the Before handler's Extract call succeeded for this
                // save.
                if (this.status)
                {
                    if (RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                    {
                        // "000" is passed unchanged as the cost category to IItemCosting.Get
                        // inside Revaluate.
                        Revaluate(businessObjectInfo.FormUID, "000");
                    }
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Reset in finally, even after an exception, so a later save that skips the Before
                // step cannot reuse a stale true.
                this.status = false;
            }
        }

        /// <summary>
        /// Works the same way as OnFormDataAddBefore, but for updates of an existing document.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.status = ItemRevaluationDataExtractor.Extract(businessObjectInfo.CurrentForm);
            }
            catch (System.Exception ex)
            {
                this.status = false;
                Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (this.status)
                {
                    if (RevaluationData.ContainsKey(businessObjectInfo.FormUID))
                    {
                        // Uses the same cost category as the add path, so added and updated
                        // documents revaluate the same costing records.
                        Revaluate(businessObjectInfo.FormUID, "000");
                    }
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                this.status = false;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "70001";
        }

        /// <summary>
        /// For every entry stored for the form, each revision returned by GetItemRevisions is
        /// loaded for the given cost category. An entry with two revisions leads to two Get calls
        /// and, where those succeed, two updates.
        /// </summary>
        private void Revaluate(string formUid, string costCategory)
        {
            foreach (var data in RevaluationData[formUid])
            {
                foreach (var revisionNo in API.Documents.Costing.CostingTools.GetItemRevisions(string.Empty, data.ItemCode))
                {
                    // A new costing document is created for each revision, so no document object
                    // is reused between Get calls.
                    IItemCosting itemCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemCosting);
                    // A revision with no costing record for this category makes Get return false
                    // and is skipped with no message.
                    if (itemCosting.Get(data.ItemCode, revisionNo, costCategory))
                    {
                        // The new cost applies to the entry's warehouse, and the change is saved
                        // only by Update.
                        itemCosting.Revaluate(data.NewCost, data.Warehouse);
                        if (itemCosting.Update() != 0)
                        {
                            // A failed Update, meaning a nonzero result, shows an error but does
                            // not stop the loops. The remaining revisions and items are still
                            // processed, and updates that already succeeded stay in place.
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_InventoryRevaluation_ItemCostingDataUpdateFailure", data.ItemCode, revisionNo, costCategory);
                        }
                    }
                }
            }
        }
    }
}
