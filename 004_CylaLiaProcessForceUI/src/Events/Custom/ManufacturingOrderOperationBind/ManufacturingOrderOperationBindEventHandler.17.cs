/*
 * Keeps the routing input/output rows and the item, scrap, coproduct and phantom rows of one
 * shared manufacturing order linked through base line numbers. Bind either refreshes an existing
 * routing row from the document line it points to, or makes a component row's base line equal its
 * own line number. BindOnNewRow finds the routing row that matches a document line and passes it
 * to GetOriginalRowAndLink, which copies item code, type and quantity onto the component row named
 * by that routing row's base line. Every method works on the static ALR_MO, which must be assigned
 * before any call, and returns early when that order has no document lines.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Support;
using CylaLia.ProcessForce.API.Utils;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [Log(AttributeExclude = true)]
    internal partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
	    /// <summary>
	    /// Order shared by all methods here; they edit its collections in place, so the changes are
	    /// visible to any other code holding the same object.
	    /// </summary>
	    public static ManufacturingOrder ALR_MO = null;

        /// <summary>
        /// Dispatches on the component type string; a value matching no case leaves the order
        /// untouched.
        /// </summary>
        public static void Bind(string manufacturingComponentType, int baseLine)
        {
            if (ALR_MO.DocumentLines == null) return;

            switch (manufacturingComponentType)
            {
                case ManufacturingOrderOperationBindHelper.ItemType.Input:
                    {
                        // Both item type and base line must match, and only the first matching
                        // routing row is updated.
                        var line = ALR_MO.ManufacturingOrderRtgInputOutputCollection.FirstOrDefault(x => x.U_ItemType == manufacturingComponentType && x.U_BaseLine == baseLine);
                        // Snapshot taken before the update so the log below is written only when
                        // one of these three values really changed.
                        var oldU_IOOprCode = line?.U_IOOprCode;
                        var oldU_RtgOprCode = line?.U_RtgOprCode;
                        var oldU_ItemCode = line?.U_ItemCode;

                        if (line != null)
                        {
                            // Source of the new values is the document line whose line number
                            // equals baseLine; if there is none, the routing row stays as it was
                            // and nothing is logged.
                            var line2 = ALR_MO.DocumentLines.FirstOrDefault(x => x.U_LineNum == baseLine);
                            if (line2 != null)
                            {
                                line.U_RtgCode = ALR_MO.U_RtgCode;
                                // OprCode, RtgOprCode and IOOprCode all receive the document
                                // line's routing operation code, so the three are equal after
                                // binding.
                                line.U_OprCode = line2.U_RtgOprCode;
                                line.U_RtgOprCode = line2.U_RtgOprCode;
                                line.U_BaseLine = line2.U_LineNum;
                                line.U_ItemCode = line2.U_ProdCode;
                                line.U_ItemDesc = line2.U_ItemDesc;
                                line.U_Direction = ItemDirection.Input;
                                line.U_IOOprCode = line2.U_RtgOprCode;
                            }
                            // Only these three fields count as a change; a new description,
                            // routing code or base line alone produces no log entry.
                            if (oldU_RtgOprCode != line.U_RtgOprCode || oldU_ItemCode != line.U_ItemCode || oldU_IOOprCode != line.U_IOOprCode)
                            {
                                PFLog.LogInfo($"ManufacturingOrderRtgInputOutputCollection: Update complete by BaseLine.  Manufacturing Order Num: {ALR_MO.U_DocNum}. BaseLineID: {baseLine}");
                            }
                        }
                    }
                    break;

                case ManufacturingOrderOperationBindHelper.ItemType.Output:
                    {
                        // Same steps as the Input branch; the only difference is that the
                        // direction is set to Output.
                        var line = ALR_MO.ManufacturingOrderRtgInputOutputCollection.FirstOrDefault(x => x.U_ItemType == manufacturingComponentType && x.U_BaseLine == baseLine);
                        var oldU_IOOprCode = line?.U_IOOprCode;
                        var oldU_RtgOprCode = line?.U_RtgOprCode;
                        var oldU_ItemCode = line?.U_ItemCode;

                        if (line != null)
                        {
                            var line2 = ALR_MO.DocumentLines.FirstOrDefault(x => x.U_LineNum == baseLine);
                            if (line2 != null)
                            {
                                line.U_RtgCode = ALR_MO.U_RtgCode;
                                line.U_OprCode = line2.U_RtgOprCode;
                                line.U_RtgOprCode = line2.U_RtgOprCode;
                                line.U_BaseLine = line2.U_LineNum;
                                line.U_ItemCode = line2.U_ProdCode;
                                line.U_ItemDesc = line2.U_ItemDesc;
                                line.U_Direction = ItemDirection.Output;
                                line.U_IOOprCode = line2.U_RtgOprCode;
                            }
                            if (oldU_RtgOprCode != line.U_RtgOprCode || oldU_ItemCode != line.U_ItemCode || oldU_IOOprCode != line.U_IOOprCode)
                            {
                                PFLog.LogInfo($"ManufacturingOrderRtgInputOutputCollection: Update complete by BaseLine.  Manufacturing Order Num: {ALR_MO.U_DocNum}. BaseLineID: {baseLine}");
                            }
                        }
                    }
                    break;

                case ManufacturingOrderOperationBindHelper.ItemType.Item:
                    {
                        var line = ALR_MO.ManufacturingOrderItemsCollection.FirstOrDefault(x => x.U_LineNum == baseLine);
                        if (line != null)
                        {
                            line.U_BaseLine = line.U_LineNum;
                        }
                    }

                    break;

                case ManufacturingOrderOperationBindHelper.ItemType.ScrapItem:
                    {
                        // Same self-linking as for items, applied to the scrap row with this line
                        // number.
                        var line = ALR_MO.ManufacturingOrderScrapsCollection.FirstOrDefault(x => x.U_LineNum == baseLine);
                        if (line != null)
                        {
                            line.U_BaseLine = line.U_LineNum;
                        }
                    }
                    break;

                case ManufacturingOrderOperationBindHelper.ItemType.Coproduct:
                    {
                        // Same self-linking, applied to the coproduct row with this line number.
                        var line = ALR_MO.ManufacturingOrderCoproductsCollection.FirstOrDefault(x => x.U_LineNum == baseLine);
                        if (line != null)
                        {
                            line.U_BaseLine = line.U_LineNum;
                        }
                    }
                    break;

                case ManufacturingOrderOperationBindHelper.ItemType.PhantomItem:
                    {
                        // Same self-linking, applied to the phantom row with this line number.
                        var line = ALR_MO.ManufacturingOrderPhantomsCollection.FirstOrDefault(x => x.U_LineNum == baseLine);
                        if (line != null)
                        {
                            line.U_BaseLine = line.U_LineNum;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The document line is chosen by baseLinePK alone; the routing row is then found through
        /// the values CreateNewRow derives from that line.
        /// </summary>
        public static void BindOnNewRow(string rtgcode, string rtgoprcode, string iOOPRcode, ItemDirection direction, int baseLinePK, bool isInput)
        {
            if (ALR_MO.DocumentLines == null) return;

            // The line must belong to the current order (same DocEntry) and carry line number
            // baseLinePK; when none does, null is passed on to CreateNewRow.
            var line = ALR_MO.DocumentLines.FirstOrDefault(x => x.DocEntry == ALR_MO.DocEntry && x.U_LineNum == baseLinePK);

            var dictionary = ManufacturingOrderOperationBindHelper.CreateNewRow(line);

            // Direction text "I" is compared with enum value 1 and any other text with 2; the
            // routing operation code is compared in its string form, and rows without an item code
            // are never picked.
            var item = ALR_MO.ManufacturingOrderRtgInputOutputCollection.FirstOrDefault(p =>
                (int)p.U_Direction == (dictionary["U_Direction"] == "I" ? 1 : 2)
                && p.U_OprCode == dictionary["U_OprCode"]
                && p.U_RtgOprCode.ToString().Equals(dictionary["U_RtgOprCode"])
                && !string.IsNullOrEmpty(p.U_ItemCode));

            if (item != null)
            {
                // These fields are set before GetOriginalRowAndLink runs because that method finds
                // the component row through item.U_BaseLine.
                item.U_BaseLine = dictionary["U_BaseLine"];
                item.U_RtgLine = dictionary["U_RtgLine"];
                item.U_RtgBaseLine = dictionary["U_RtgBaseLine"];
            }

            // Called even when no routing row matched; in that case it returns at once.
            GetOriginalRowAndLink(line, item, isInput);
        }

        private static void GetOriginalRowAndLink(IManufacturingOrderDocumentLines line, IManufacturingOrderRoutingOperationInputOutput item, bool isInput)
        {
            if (item == null) return;

            // Only the four component types have cases; Input, Output or any other type copies
            // nothing.
            switch (item.U_ItemType)
            {
                case var x when x.Equals(ManufacturingOrderOperationBindHelper.ItemType.Item):
                    {
                        // The component row whose line number equals the routing row's base line
                        // receives its item code and type, and the routing quantity becomes its
                        // standard quantity.
                        var itemLine = ALR_MO.ManufacturingOrderItemsCollection.FirstOrDefault(p => p.U_LineNum == item.U_BaseLine);
                        if (itemLine != null)
                        {
                            itemLine.U_ItemCode = item.U_ItemCode;
                            itemLine.U_ItemType = item.U_ItemType;
                            itemLine.U_StdQty = item.U_Qty;
                        }
                    }

                    break;

                case var x when x.Equals(ManufacturingOrderOperationBindHelper.ItemType.ScrapItem):
                    {
                        // Same copy as for items, into the scrap row named by the base line.
                        var itemLine = ALR_MO.ManufacturingOrderScrapsCollection.FirstOrDefault(p => p.U_LineNum == item.U_BaseLine);
                        if (itemLine != null)
                        {
                            itemLine.U_ItemCode = item.U_ItemCode;
                            itemLine.U_ItemType = item.U_ItemType;
                            itemLine.U_StdQty = item.U_Qty;
                        }
                    }
                    break;

                case var x when x.Equals(ManufacturingOrderOperationBindHelper.ItemType.Coproduct):
                    {
                        // Same copy, into the coproduct row named by the base line.
                        var itemLine = ALR_MO.ManufacturingOrderCoproductsCollection.FirstOrDefault(p => p.U_LineNum == item.U_BaseLine);
                        if (itemLine != null)
                        {
                            itemLine.U_ItemCode = item.U_ItemCode;
                            itemLine.U_ItemType = item.U_ItemType;
                            itemLine.U_StdQty = item.U_Qty;
                        }
                    }

                    break;

                case var x when x.Equals(ManufacturingOrderOperationBindHelper.ItemType.PhantomItem):
                    {
                        // Same copy, into the phantom row named by the base line; no row found
                        // means no change.
                        var itemLine = ALR_MO.ManufacturingOrderPhantomsCollection.FirstOrDefault(p => p.U_LineNum == item.U_BaseLine);
                        if (itemLine != null)
                        {
                            itemLine.U_ItemCode = item.U_ItemCode;
                            itemLine.U_ItemType = item.U_ItemType;
                            itemLine.U_StdQty = item.U_Qty;
                        }
                    }
                    break;
            }
        }
    }
}
