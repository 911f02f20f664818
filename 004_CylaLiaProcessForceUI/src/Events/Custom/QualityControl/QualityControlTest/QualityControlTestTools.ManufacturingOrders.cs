/*
 * Helpers for a quality control test that deal with manufacturing orders and their linked
 * documents. One reads the distinct operation codes of an order from a query recordset. Another
 * builds a Conditions set that limits DocEntry to the order entries found for a series and item
 * code, picking the lookup by transaction type. The third opens the form of the linked document
 * for a transaction code. The methods share no state and reach the client only through
 * ConnectionHolder.Application or a new query object, and the first two rethrow any error wrapped
 * in a new Exception.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Queries.TechnologyQueries;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestTools
    {
        /// <summary>
        /// Returns each operation code of the order once, in the order the recordset first yields
        /// it, or an empty list for a non-positive entry or no rows.
        /// </summary>
        internal static List<string> GetManufacturingOrderOperations(int docEntry)
        {
            try
            {
                if (docEntry <= 0) return new List<string>();
                else
                {
                    CTRecordset res = new BaseTechnologyQueries().GetManufacturingOrderOperations("", docEntry);

                    try
                    {
                        // RecordCount is read once and drives a manual cursor loop rather than
                        // iterating the recordset.
                        int recLimit = res.RecordCount;
                        if (recLimit == 0) return new List<string>();
                        else
                        {
                            List<string> operations = new List<string>();
                            for (int cnt = 0; cnt < recLimit; cnt++)
                            {

                                // Repeated codes are skipped with a linear Contains, so rows with
                                // codes A, B, A give [A, B].
                                if (!operations.Contains(res.Fields.Item("U_OprCode").Value))
                                    operations.Add(res.Fields.Item("U_OprCode").Value);
                                // Without advancing the cursor every pass would read the first row
                                // again.
                                res.MoveNext();
                            }
                            return operations;
                        }
                    }
                    finally { if (res != null) res.Dispose(); }
                }
            }
            catch (Exception e)
            {
                // The original exception stays as InnerException and its message is copied into
                // the new one.
                throw new Exception($"An unexpected error occurred while the list of operations was retrieving: {e.Message}", e);
            }
        }

        /// <summary>
        /// Returns null when the series is not positive, the item code is empty, the type is
        /// neither MN nor MO, or no entries are found, so callers must handle null.
        /// </summary>
        internal static Conditions GetManufacturingOrderDocNumConditions(string transType, string itemCode, int series)
        {
            try
            {
                if (series <= 0 || String.IsNullOrEmpty(itemCode)) return null;
                else
                {
                    List<int> filteredManufacturingOrders = new List<int>();
                    if (transType == "MN")
                    {
                        // For any other transType both branches are skipped, the list stays empty
                        // and null is returned.
                        filteredManufacturingOrders = GetManufacturingOrderDocEntries(series, itemCode);
                    }
                    else if (transType == "MO")
                    {
                        filteredManufacturingOrders = GetManufacturingOrderOperationDocEntries(series, itemCode);
                    }

                    if (filteredManufacturingOrders.Count == 0) return null;
                    else
                    {
                        // Conditions is a COM interface, so the collection is created by the
                        // client rather than with new.
                        Conditions conds = (Conditions)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);
                        // Each entry becomes one DocEntry equality joined by OR; the extra bracket
                        // on the first and last condition wraps the whole chain, so entries 5 and
                        // 9 give ((DocEntry = 5) OR (DocEntry = 9)).
                        for (int i = 0; i < filteredManufacturingOrders.Count; i++)
                        {
                            Condition cond = conds.Add();
                            cond.BracketOpenNum = 1;
                            if (i == 0) cond.BracketOpenNum += 1; // SAP Bugfix
                            cond.Alias = "DocEntry";
                            cond.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                            cond.CondVal = filteredManufacturingOrders[i].ToString();
                            cond.BracketCloseNum = 1;
                            // The last condition takes no Relationship, which ends the chain.
                            if (i == filteredManufacturingOrders.Count - 1) cond.BracketCloseNum += 1; // SAP Bugfix
                            else cond.Relationship = BoConditionRelationship.cr_OR;
                        }
                        return conds;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Creation of CFL conditions for Manufacturing Order has failed.", e);
            }
        }

        /// <summary>
        /// The number is used as the document key for every transaction type, not only
        /// manufacturing orders; a non-positive number or an unknown type opens nothing.
        /// </summary>
        internal static void SetDocumentsLinkButtons(int mnfOrder, string transType)
        {
            if (mnfOrder > 0)
            {
                switch (transType)
                {
                    // MN and MO both open the same manufacturing order form.
                    case "MN":
                    case "MO":
                        FormOpener.OpenDocumentForm("DORBEFEN_6", mnfOrder.ToString(), ObjectTypes.ManufacturingOrder);
                        break;
                    case "PR":
                        FormOpener.OpenDocumentForm("DORBEFEN_53", mnfOrder.ToString(), ObjectTypes.ProductionReceipt);
                        break;
                    case "PG":
                        // The empty second argument and the number as third follow the OpenForm
                        // call used for every standard document form below.
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_GoodsReceiptPO, "", mnfOrder.ToString());
                        break;
                    case "GR":
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_GoodsReceipt, "", mnfOrder.ToString());
                        break;
                    case "PP":
                        ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_PurchaseOrder, "", mnfOrder.ToString());
                        break;
                    case "PI":
                        ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_PurchaseInvoice, "", mnfOrder.ToString());
                        break;
                    case "SS":
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Order, "", mnfOrder.ToString());
                        break;
                    case "SD":
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_DeliveryNotes, "", mnfOrder.ToString());
                        break;
                    case "SI":
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Invoice, "", mnfOrder.ToString());
                        break;
                    // Three transfer types share the stock transfer form.
                    case "ST":
                    case "BT":
                    case "IT":
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_StockTransfers, "", mnfOrder.ToString());
                        break;
                }
            }
        }
    }
}
