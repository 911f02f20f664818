/*
 * Maps the one-letter order type code in a data table row to an OrderType value.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.Tools.Validators;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    /// <summary>
    /// Handles item events only for the form type "DORBEFEN_OrdRec".
    /// </summary>
    internal partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The method is static, so it needs no handler instance, and the PostSharp Log attribute
        /// records its calls.
        /// </summary>
        [Log(AttributePriority = 2)]
        public static OrderType GetOrderType(DataTable dataTable, int rowNo)
        {
            // Reads column "8" of row rowNo as text. For example, "W" yields ManufacturingOrder.
            // Any letter other than the five listed throws a plain Exception, so callers must pass
            // rows holding a known code.
            return dataTable.GetValue("8", rowNo).ToString() switch
            {
                "P" => OrderType.PurchaseOrder,
                "W" => OrderType.ManufacturingOrder,
                "T" => OrderType.InventoryTransferRequest,
                "R" => OrderType.PurchaseRequest,
                "Q" => OrderType.PurchaseQuotation,
                _ => throw new Exception("Invalid order type."),
            };
        }
    }
}
