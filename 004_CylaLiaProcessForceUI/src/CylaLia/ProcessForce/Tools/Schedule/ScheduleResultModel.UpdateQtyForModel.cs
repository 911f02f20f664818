/*
 * Rescales a schedule of manufacturing orders after one order's quantity changes, and reads
 * warehouse stock figures. UpdateQtyForModel sets the order's quantity, recalculates its formulas
 * when needed, and writes the new value into the data table. It then recurses into every order
 * that lists it among its Parents. GetWhsInfo loads stock per item and warehouse from OITW for the
 * requested pairs.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    internal partial class ScheduleResultModel
    {
        private List<WhsInfo> GetWhsInfo(List<Tuple<string, string>> items)
        {
            List<WhsInfo> retItems = new List<WhsInfo>();
            // An empty request returns an empty list without running a query.
            if (!items.Any())
            {
                return retItems;
            }

            var qM = new QueryManager();
            qM.SetSimpleResultFields(new[] { "ItemCode", "WhsCode", "OnHand", "IsCommited", "OnOrder" });
            qM.SetSimpleWhereFields(new[] { "ItemCode" });
            qM.SimpleTableName = "OITW";
            // The filter is on item codes only, so rows for other warehouses of those items also
            // come back; the pair check below discards them.
            using (var rs = qM.ExecuteSimpleParameters(string.Empty, QueryManager.GenerateSqlInStatment<string>(items.Select(p => p.Item1))))
            {
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    var itemCode = rs.Fields.Item("ItemCode").Value;
                    var whsCode = rs.Fields.Item("WhsCode").Value;
                    if (items.Any(p => p.Item1 == itemCode && p.Item2 == whsCode))
                    {
                        WhsInfo whsInfo = new WhsInfo
                        {
                            ItemCode = itemCode,
                            WhsCode = whsCode,
                            Commited = rs.Fields.Item("IsCommited").Value,
                            Ordered = rs.Fields.Item("OnOrder").Value,
                            inStock = rs.Fields.Item("OnHand").Value
                        };
                        // Available is on hand plus ordered minus committed, e.g. 10 + 5 - 3 = 12.
                        whsInfo.Availble = (whsInfo.inStock + whsInfo.Ordered - whsInfo.Commited);
                        retItems.Add(whsInfo);
                    }
                    // Without advancing, every pass would read the same record.
                    rs.MoveNext();
                }
            }
            return retItems;
        }

        [Log]
        public void UpdateQtyForModel(double newQty, IManufacturingOrder ParentMor, SAPbouiCOM.DataTable datatable)
        {
            var pMOR = ParentMor;
            // The ratio uses the quantity from before it is overwritten below, e.g. old 100 and
            // new 150 give 1.5.
            var proportion = newQty / pMOR.U_Quantity;
            var ignoreSemiSubordinated = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_MrpInSemiCr").Equals("Y", StringComparison.InvariantCultureIgnoreCase);
            // The stored quantity is the first value returned by GetSubChildQty, while the data
            // table receives newQty as passed.
            pMOR.U_Quantity = Technology.GetSubChildQty("", pMOR.U_ItemCode, newQty, ignoreSemiSubordinated, false).First();
            if (((API.Core.IExtendedUDO)pMOR).RecalcRequired())
            {
                ((API.Core.IExtendedUDO)pMOR).RecalcFormulasNew();
            }
            // The data table row is taken to be the order's position in Results.Results.
            var idx = Results.Results.IndexOf(pMOR);
            datatable.SetValue("Quantity", idx, newQty);
            // When this is Y, a child's quantity is the sum of all matching item lines; otherwise
            // only the first matching line is used.
            bool SumSemiFG = QueryManager.ExecuteSimpleQuery<string>(((API.Core.IUDOBean)pMOR).Token, "@DORBEFEN_CONFIG", "U_SumSemiFG").Equals("Y", StringComparison.InvariantCultureIgnoreCase);
            foreach (var child in Results.Results.Where(p => (p as API.Documents.ManufacturingOrder.ManufacturingOrder).Parents.Any(r => r == pMOR)))
            {
                if (SumSemiFG)
                {
                    if (pMOR.Items.Any(p => p.U_ItemCode == child.U_ItemCode && p.U_Revision == child.U_Revision))
                    {
                        UpdateQtyForModel(pMOR.Items.Where(p => p.U_ItemCode == child.U_ItemCode && p.U_Revision == child.U_Revision).Sum(p => p.U_Result), child, datatable);
                    }
                    else
                    {
                        // With no matching item line, the child is scaled by the parent's ratio,
                        // e.g. 40 × 1.5 = 60.
                        UpdateQtyForModel(child.U_Quantity * proportion, child, datatable);
                    }
                }
                else
                {
                    if (pMOR.Items.Any(p => p.U_ItemCode == child.U_ItemCode && p.U_Revision == child.U_Revision))
                    {
                        var item = pMOR.Items.First(p => p.U_ItemCode == child.U_ItemCode && p.U_Revision == child.U_Revision);
                        if (item != null)
                            UpdateQtyForModel(item.U_Result, child, datatable);
                    }
                    else
                    {
                        UpdateQtyForModel(child.U_Quantity * proportion, child, datatable);
                    }
                }
            }
        }
    }
}
