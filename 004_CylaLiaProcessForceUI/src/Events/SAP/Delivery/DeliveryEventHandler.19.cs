/*
 * Handles item events for forms of type "140". After such a form loads, it runs a form updater on
 * the form and shows any failure on the status bar instead of letting it propagate. HandleEvent
 * limits which events reach this handler. Each override ends by calling the base implementation.
 */
using System;
using CylaLia.ProcessForce.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.APS.ProductionOrders;
using CylaLia.ProcessForce.Database.Helpers;
using CylaLia.ProcessForce.UI.Forms.External.ProductionOrders;
using CylaLia.ProcessForce.UI.Events.StockTransfer;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent("140")]
    internal class DeliveryEventHandler : ApplicationItemEvent
    {
        public DeliveryEventHandler()
        {
        }
        /// <summary>
        /// The update runs before base.OnFormLoadAfter. The inner catch absorbs any exception from
        /// the updater, so base handling still runs after a failed update; only the exception
        /// message is passed to the localized error key.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    new Tools.FormUpdater.DeliveryFormUpdater().UpdateForm(itemEvent.CurrentForm, "140");
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", new object[] { ex.Message });
                }
            }
            finally
            {
            }
            base.OnFormLoadAfter(FormUID, ref itemEvent);
        }
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                // The condition is evaluated, and then base.OnDataSelectionAfter always runs.
                if ((!string.IsNullOrEmpty(DataSelectorHolder.FormUid)) && (ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == @"140"))
                {
                }
            }
            finally
            {
            }
            base.OnDataSelectionAfter(FormUID, evargs);
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // This is an exact string comparison, so it returns true only for a FormTypeEx of
                // exactly "140".
                return itemEvent.FormTypeEx == @"140";
            }
            finally
            {
            }
        }
    }
}
