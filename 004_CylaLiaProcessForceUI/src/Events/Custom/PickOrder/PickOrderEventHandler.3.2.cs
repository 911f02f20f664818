/*
 * Before a pick order is added or updated, each required-item row gets its base entry copied into
 * the sale-order or production-order document entry field, chosen by its base type. The current
 * pick order is then saved directly. A failed save sets bubbleEvent to false and logs an error;
 * after an add, the form moves to its last record.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.EventsArguments;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.CostAccounting.Verification.PostingVerifications.APIRelated;
using CylaLia.ProcessForce.UI.Events.Item;
using CylaLia.ProcessForce.UI.Tools.Item.BarcodeScanner;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    internal partial class PickOrderEventHandler : ApplicationItemEvent
    {
        #region OnBeforeAddEvent

        protected override void OnBeforeAdd(out bool bubbleEvent, ItemEventArg args)
        {
            // Starts true so the add goes ahead unless the save below fails.
            bubbleEvent = true;

            IPickOrder pickOrder = GetCurrentPickOrder();

            foreach (IPickOrderRequiredItems pickOrderRequiredItems in pickOrder.RequiredItems)
            {
                // Rows whose base type matches neither code keep both document entry fields as
                // they are.
                if (pickOrderRequiredItems.U_BaseType == "999000001")
                {
                    pickOrderRequiredItems.U_SaleOrderDocEntry = pickOrderRequiredItems.U_BaseEntry;
                    continue;
                }

                if (pickOrderRequiredItems.U_BaseType == "999000004")
                {
                    pickOrderRequiredItems.U_ProductionOrderDocEntry = pickOrderRequiredItems.U_BaseEntry;
                    continue;
                }
            }

            // Saves the pick order itself, so the mapped fields are stored before the add event
            // continues.
            if (!pickOrder.Save())
            {
                bubbleEvent = false;
                OnBeforeAddBubbleEventFailedLogErrorMessage();
            }

            // Runs whether or not the save succeeded.
            GoToLastRecord();
        }

        #endregion

        #region OnBeforeUpdateEvent

        protected override void OnBeforeUpdate(out bool bubbleEvent, ItemEventArg args)
        {
            bubbleEvent = true;

            IPickOrder pickOrder = GetCurrentPickOrder();

            // Same mapping as on add, so the fields are refreshed when a row's base entry changes.
            foreach (IPickOrderRequiredItems pickOrderRequiredItems in pickOrder.RequiredItems)
            {
                if (pickOrderRequiredItems.U_BaseType == "999000001")
                {
                    pickOrderRequiredItems.U_SaleOrderDocEntry = pickOrderRequiredItems.U_BaseEntry;
                    continue;
                }

                if (pickOrderRequiredItems.U_BaseType == "999000004")
                {
                    pickOrderRequiredItems.U_ProductionOrderDocEntry = pickOrderRequiredItems.U_BaseEntry;
                    continue;
                }
            }

            // Unlike the add path, the form's current record is not moved afterwards.
            if (!pickOrder.Save())
            {
                bubbleEvent = false;

                OnBeforeUpdateBubbleEventFailedLogErrorMessage();
            }
        }

        #endregion
    }
}
