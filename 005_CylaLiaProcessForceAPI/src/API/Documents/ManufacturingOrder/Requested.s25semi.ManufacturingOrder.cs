using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Tools;

// The product's API (CylaLia.ProcessForce.API), written from its callers in this repo: the order built
// from its bill of materials (the order screen's version pick, the split screen's per-order quantities,
// the MRP order creation), and the semi-product sub-order explosion of the scheduling board's add rows
// dialog and copy entries, the MRP scheduling board opener and the sales order's order creation.
namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial class ManufacturingOrder
    {
        private ConcurrentDictionary<string, IBillOfMaterial> referenceDictionary = new ConcurrentDictionary<string, IBillOfMaterial>();

        /// <summary>Each line filled from a bill: its quantity per piece of the order (line quantity / bill quantity).</summary>
        private readonly Dictionary<ChildBeans, double> quantityPerPiece = new Dictionary<ChildBeans, double>();

        /// <summary>
        /// The bills of materials by code that the order (and the orders of its semi-products, which share it)
        /// reads its bill from; a bill not in it is read from the database and kept in it.
        /// </summary>
        public ConcurrentDictionary<string, IBillOfMaterial> ReferenceDictionary
        {
            get { return referenceDictionary; }
            set { referenceDictionary = value ?? new ConcurrentDictionary<string, IBillOfMaterial>(); }
        }

        private IBillOfMaterial GetBillOfMaterials(string bomCode)
        {
            IBillOfMaterial bom;
            if (ReferenceDictionary.TryGetValue(bomCode, out bom))
            {
                return bom;
            }
            bom = (IBillOfMaterial)UdoFactoryClass.CreateDocument(Token, ObjectTypes.BillOfMaterials);
            if (bom.GetByKey(bomCode) != 0)
            {
                return null;
            }
            return ReferenceDictionary.GetOrAdd(bomCode, bom);
        }

        /// <summary>
        /// Fills the order from the bill of materials (U_BOMCode's setter): its item, revision and name, the bill's
        /// quantity, its default routing, its item, co-product, scrap and phantom lines (planned quantity: the bill
        /// line's quantity) and the operations and operation resources of that routing, in place of the order's
        /// own. A code of no bill leaves the order as it is.
        /// </summary>
        private void FillFromBillOfMaterials(string bomCode)
        {
            if (string.IsNullOrEmpty(bomCode))
            {
                return;
            }
            IBillOfMaterial bom = GetBillOfMaterials(bomCode);
            if (bom == null)
            {
                return;
            }
            U_ItemCode = bom.U_ItemCode;
            U_Revision = bom.U_Revision;
            U_Description = QueryManager.ExecuteSimpleQuery<string>(Token, "OITM", "ItemName", "ItemCode", bom.U_ItemCode);
            if (string.IsNullOrEmpty(U_Warehouse))
            {
                U_Warehouse = bom.U_WhsCode;
            }
            string routing = bom.Routings.Where(p => p.IsRowFilled()).OrderByDescending(p => p.U_IsDefault == "Y").Select(p => p.U_RtgCode).FirstOrDefault();
            U_RtgCode = routing;
            quantityPerPiece.Clear();
            double bomQuantity = bom.U_Quantity;
            CopyLines((ChildBeans)bom.Items, items, bomQuantity, null);
            CopyLines((ChildBeans)bom.CoProducts, coproducts, bomQuantity, null);
            CopyLines((ChildBeans)bom.Scraps, scraps, bomQuantity, null);
            CopyLines((ChildBeans)bom.Phantoms, phantoms, bomQuantity, null);
            CopyLines((ChildBeans)bom.RoutingOperations, routingOperations, 0, routing);
            CopyLines((ChildBeans)bom.RoutingOperationResources, routingOperationResources, 0, routing);
            U_Quantity = bomQuantity;
        }

        /// <summary>
        /// Puts the bill's lines (of the routing, when one is given) in place of the order's, each field of the
        /// order's line taking the bill line's field of the same name; a material line (bomQuantity given) is planned
        /// at the bill line's quantity.
        /// </summary>
        private void CopyLines(ChildBeans source, ChildBeans target, double bomQuantity, string routing)
        {
            while (target.Count > 0)
            {
                target.DelRowAtPos(target.Count - 1);
            }
            foreach (ChildBeans line in source.Childs)
            {
                if (!line.IsRowFilled() || (routing != null && (string)line.FieldDictionary["U_RtgCode"].Value != routing))
                {
                    continue;
                }
                target.Add();
                foreach (FieldInformation field in target.FieldDictionary.GetFieldInformations.ToList())
                {
                    string name = field.DatabasePropertyName;
                    if (name.StartsWith("U_") && name != "U_LineNum" && line.FieldDictionary.ContainsKey(name))
                    {
                        field.Value = line.FieldDictionary[name].Value;
                    }
                }
                if (bomQuantity > 0)
                {
                    double lineQuantity = Convert.ToDouble(line.FieldDictionary["U_Quantity"].Value ?? 0d);
                    target.FieldDictionary["U_Result"].Value = lineQuantity;
                    quantityPerPiece[target.Childs[target.CurrentPos]] = lineQuantity / bomQuantity;
                }
            }
        }

        /// <summary>
        /// The planned quantities of the material lines for the order's quantity: a line with a formula that gives a
        /// number takes it (a formula is arithmetic over the order's header fields, as the yield formulas are);
        /// another line filled from the bill takes its quantity per piece times the order's quantity; other lines keep theirs.
        /// </summary>
        public override void RecalcFormulas()
        {
            foreach (ChildBeans lines in new ChildBeans[] { items, coproducts, scraps, phantoms })
            {
                foreach (ChildBeans line in lines.Childs)
                {
                    string formula = line.FieldDictionary["U_Formula"].Value as string;
                    FormulaResult result = CalculateExpression(formula, "U_Result", null, "U_Result2", null, "U_Result3", null, "U_Result4").Item1;
                    double perPiece;
                    if (!string.IsNullOrWhiteSpace(formula) && result.IsNumberValue)
                    {
                        line.FieldDictionary["U_Result"].Value = result.NumberValue;
                    }
                    else if (quantityPerPiece.TryGetValue(line, out perPiece))
                    {
                        line.FieldDictionary["U_Result"].Value = perPiece * U_Quantity;
                    }
                }
            }
        }

        /// <summary>
        /// The unsaved orders for the order's semi-products (an item line whose item revision has a bill of
        /// materials), in order, each followed by its own (with lowerLevels). Each is made from the line's bill for
        /// the line's planned quantity times baseQuantity, in the line's warehouse (else the order's), with the
        /// order's series, priority, scheduling method and status, required when the order starts (else when it is
        /// required), this order as its parent and the next level; with splitByOrderQuantities the quantity is split
        /// into orders by the item's minimum and maximum order quantities (ItemUtils.Technology.GetSubChildQty). The
        /// orders share the order's reference dictionary. An item that is made in an order above is not made again.
        /// The order's planned line quantities are worked out for its quantity first when a field changed since.
        /// </summary>
        public List<IManufacturingOrder> GetMorListForSemiProductInternal(bool lowerLevels = true, bool splitByOrderQuantities = false, double baseQuantity = 1d)
        {
            if (RecalcRequired())
            {
                RecalcFormulasNew();
            }
            var result = new List<IManufacturingOrder>();
            foreach (ManufacturingOrderItems line in items.Childs.Where(p => p.IsRowFilled()).ToList())
            {
                string bomCode = ItemUtils.Technology.GetBomCode(Token, line.U_ItemCode, line.U_Revision);
                if (string.IsNullOrEmpty(bomCode) || IsMadeAbove(line.U_ItemCode))
                {
                    continue;
                }
                foreach (double quantity in ItemUtils.Technology.GetSubChildQty(Token, line.U_ItemCode, line.U_Result * baseQuantity, false, splitByOrderQuantities))
                {
                    var child = (ManufacturingOrder)UdoFactoryClass.CreateDocument(Token, ObjectTypes.ManufacturingOrder);
                    child.ReferenceDictionary = ReferenceDictionary;
                    child.Create = true;
                    child.U_Warehouse = string.IsNullOrEmpty(line.U_WhsCode) ? U_Warehouse : line.U_WhsCode;
                    child.U_BOMCode = bomCode;
                    child.U_Quantity = quantity;
                    child.RecalcFormulasNew();
                    child.Series = Series;
                    child.U_Priority = U_Priority;
                    child.U_SchedulingMtd = U_SchedulingMtd;
                    child.U_Status = U_Status;
                    bool started = U_PlannedStartDate != DateTime.MinValue;
                    child.U_RequiredDate = started ? U_PlannedStartDate : U_RequiredDate;
                    ((IManufacturingOrder)child).U_RequiredTime = started ? ((IManufacturingOrder)this).U_PlannedStartTime : ((IManufacturingOrder)this).U_RequiredTime;
                    child.U_ParentMorDocEntry = DocEntry;
                    child.Parents = new List<IManufacturingOrder> { this };
                    child.Level = Level + 1;
                    result.Add(child);
                    if (lowerLevels)
                    {
                        result.AddRange(child.GetMorListForSemiProductInternal(true, splitByOrderQuantities, baseQuantity));
                    }
                }
            }
            return result;
        }

        private bool IsMadeAbove(string itemCode)
        {
            return U_ItemCode == itemCode || (Parents ?? new List<IManufacturingOrder>()).OfType<ManufacturingOrder>().Any(p => p.IsMadeAbove(itemCode));
        }

        /// <summary>
        /// What the scheduling board shows beside the order's fields: its internal lead time (its item revision's,
        /// Query.SchedulingQueries.GetValueOfInternalLeadTime) and, when it has a required date, its delivery: the
        /// required date and time plus that lead time.
        /// </summary>
        public void CalculateScheduleResultAdditionalFields()
        {
            InternalLeadTime = Queries.Query.SchedulingQueries.GetValueOfInternalLeadTime(Token, string.Empty, string.Empty, U_ItemCode, U_Revision, U_Warehouse, U_RequiredDate, true, true);
            if (U_RequiredDate != DateTime.MinValue)
            {
                DateTime requiredTime = ((IManufacturingOrder)this).U_RequiredTime;
                DeliveryDateTime = U_RequiredDate.Date.AddHours(requiredTime.Hour).AddMinutes(requiredTime.Minute) + InternalLeadTime;
            }
        }
    }
}
