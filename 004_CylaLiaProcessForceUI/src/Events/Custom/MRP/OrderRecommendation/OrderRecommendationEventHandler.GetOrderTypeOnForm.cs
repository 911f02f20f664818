/*
 * Reads the single-letter order-type code from one row of the form's "OrdRecDT" data table and
 * maps it to an OrderType value, freeing the COM objects it acquired on the way before returning
 * or throwing.
 */
using System;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.Extensions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Resources;
using CylaLia.ProcessForce.Resources;
using CylaLia.Core.UI.Helpers;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.Events.Args;
using CylaLia.ProcessForce.UI.Extensions;
using CylaLia.ProcessForce.Tools.Validators;
using DataTable = SAPbouiCOM.DataTable;
using CylaLia.ProcessForce.MRP;
using CylaLia.Core.DI.Extensions;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    /// <summary>
    /// Only events from forms of type DORBEFEN_OrdRec reach this handler.
    /// </summary>
    internal partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        private OrderType GetOrderType(Form form, int rowNo)
        {
            var ds = form.DataSources;
            var dts = ds.DataTables;
            var dt = dts.Item("OrdRecDT");
            try
            {
                // Column "8" of the requested row is read and turned into a string, so the codes
                // below are matched exactly and case-sensitively.
                string orderType = dt.GetValue("8", rowNo).ToString();

                switch (orderType)
                {
                    case "P":
                        return OrderType.PurchaseOrder;

                    case "W":
                        return OrderType.ManufacturingOrder;

                    case "T":
                        return OrderType.InventoryTransferRequest;

                    case "R":
                        return OrderType.PurchaseRequest;

                    case "Q":
                        return OrderType.PurchaseQuotation;

                    // Any other code, including an empty or lowercase one, throws instead of
                    // falling back to a default type.
                    default:
                        throw new Exception("Invalid order type.");
                }
            }
            finally
            {
                // Runs in the finally block so the wrappers are freed on both return and
                // exception, innermost object first, reversing acquisition order.
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(dts);
                Memory.ReleaseComObject(ds);
            }
        }
    }
}
