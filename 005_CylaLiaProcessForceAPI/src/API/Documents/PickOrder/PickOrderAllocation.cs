using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Queries.PickAndPack;

namespace CylaLia.ProcessForce.API.Documents.PickOrder
{
    /// <summary>The bins of a picked line's warehouse do not hold its whole quantity.</summary>
    public class AutoAllocateBinsException : Exception
    {
        public AutoAllocateBinsException(string message) : base(message)
        {
        }
    }

    public partial class PickOrderPickedItems
    {
        /// <summary>
        /// For the picked line (this row, or the current one of the collection): its bin allocations
        /// (DORBEFEN_POR5) are made anew from its quantity, over the bins of its required line's source
        /// warehouse that hold its batch (the item, without a batch), first in first, each up to its stock
        /// less what the order's other picked lines not issued have allocated there. Nothing when the
        /// warehouse manages no bins. A line not saved yet (no LineId, the line number the allocations
        /// name) gets the next one, as the service numbers the lines it adds. Throws AutoAllocateBinsException when the bins do not hold the whole quantity (what
        /// they hold stays allocated).
        /// </summary>
        public void AutoAllocateBins()
        {
            var order = (IPickOrder)MasterBean;
            string token = MasterBean.Token;
            var line = (IPickOrderPickedItems)this;
            IPickOrderRequiredItems required = ((PickOrderRequiredItems)order.RequiredItems).Childs.Cast<IPickOrderRequiredItems>().FirstOrDefault(r => r.U_LineNum == line.U_ReqItmLn);
            string whsCode = required?.U_SrcWhsCode;
            if (string.IsNullOrEmpty(whsCode) || string.IsNullOrEmpty(line.U_ItemCode) || !ItemUtils.CkeckBinEbabledWarehouse(token, whsCode))
                return;
            if (line.U_LineNum == 0)
                Set(((PickOrderPickedItems)order.PickedItems).Childs.Cast<IPickOrderPickedItems>().Select(p => p.U_LineNum).DefaultIfEmpty(0).Max() + 1, "LineId");
            int lineNum = line.U_LineNum;
            string batch = line.U_BnDistNumber;

            var allocations = (PickOrderBinAllocations)order.BinAllocations;
            for (int i = allocations.Count - 1; i >= 0; i--)
            {
                if (((IPickOrderBinAllocations)allocations.Childs[i]).U_SnAndBnLine == lineNum)
                    allocations.DelRowAtPos(i);
            }
            // what the order's other picked lines not issued hold in each bin, of the same batch
            var others = new HashSet<int>(((PickOrderPickedItems)order.PickedItems).Childs.Cast<IPickOrderPickedItems>()
                .Where(p => p.U_LineNum != lineNum && p.U_Issued != "Y" && p.U_ItemCode == line.U_ItemCode && string.Equals(p.U_BnDistNumber ?? string.Empty, batch ?? string.Empty, StringComparison.InvariantCultureIgnoreCase))
                .Select(p => p.U_LineNum));
            double remaining = line.U_Quantity;
            foreach (int bin in ItemUtils.GetItemFIFOBinsWitnOnHandQty(token, line.U_ItemCode, batch, whsCode))
            {
                if (remaining <= 0)
                    break;
                double held = allocations.Childs.Cast<IPickOrderBinAllocations>().Where(a => a.U_BinAbsEntry == bin && others.Contains(a.U_SnAndBnLine)).Sum(a => a.U_Quantity);
                double take = Math.Min(remaining, Queries.Query.PickAndPackQueries.GetBinOnHandQuantity(token, line.U_ItemCode, batch, bin) - held);
                if (take <= 0)
                    continue;
                if (allocations.Count > 0)
                {
                    allocations.SetCurrentLine(allocations.Count - 1);
                    if (allocations.U_BinAbsEntry != 0)
                        allocations.Add();
                }
                else
                {
                    allocations.Add();
                }
                allocations.U_BinAbsEntry = bin;
                allocations.U_Quantity = take;
                allocations.U_SnAndBnLine = lineNum;
                remaining -= take;
            }
            if (remaining > 0)
                throw new AutoAllocateBinsException(string.Format("The bins of warehouse {0} hold {1} less of item {2} {3} than picked.", whsCode, remaining, line.U_ItemCode, batch));
        }
    }

    public partial class PickOrderRequiredItems
    {
        /// <summary>
        /// For the required line (this row, or the current one of the collection): its quantity to pick
        /// (U_PickedQty) not yet on picked lines not issued is taken from the batches of its item in its
        /// source warehouse, in the batch selector's order (first expiring, then first admitted), each up
        /// to its stock less what the order's picked lines not issued hold of it and, by the general
        /// settings' auto allocation method (U_AABPOMth: O, A or B), less what other pick orders hold (O)
        /// and what is committed (A), or both (B). Batches locked or not accessible are passed over.
        /// A batch taken adds to the line's picked line of that batch, or becomes a new picked line, and
        /// its bins are allocated (AutoAllocateBins; a shortfall of bins stays).
        /// </summary>
        public void AutoAllocateBatches()
        {
            var order = (IPickOrder)MasterBean;
            string token = MasterBean.Token;
            var line = (IPickOrderRequiredItems)this;
            if (string.IsNullOrEmpty(line.U_ItemCode) || ItemUtils.GetItemManageType(token, line.U_ItemCode) != "B")
                return;
            List<IPickOrderPickedItems> picked = ((PickOrderPickedItems)order.PickedItems).Childs.Cast<IPickOrderPickedItems>().Where(p => p.U_Issued != "Y" && ((PickOrderPickedItems)p).IsRowFilled()).ToList();
            double open = line.U_PickedQty - picked.Where(p => p.U_ReqItmLn == line.U_LineNum).Sum(p => p.U_Quantity);
            if (open <= 0)
                return;
            string method = QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_CONFIG", "U_AABPOMth") ?? string.Empty;
            string sql = string.Format(PickAndPackBaseQuerties.GetQueryBatchForItemCode(token, line.U_ItemCode, line.U_SrcWhsCode, SAPbobsCOM.IssuePrimarilyByEnum.ipbSerialAndBatchNumbers, order.DocEntry, line.U_Revision, false), string.Empty);
            var batches = new List<Tuple<string, double>>();
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery(sql);
                for (; !rs.EoF && batches.Count < 1000; rs.MoveNext())
                {
                    string status = Convert.ToString(rs.Fields.Item("Status").Value);
                    if (status == "1" || status == "2")
                        continue;
                    string batch = Convert.ToString(rs.Fields.Item("Batch").Value);
                    double available = Convert.ToDouble(rs.Fields.Item("BatchQty").Value)
                        - picked.Where(p => p.U_ItemCode == line.U_ItemCode && string.Equals(p.U_BnDistNumber, batch, StringComparison.InvariantCultureIgnoreCase)).Sum(p => p.U_Quantity);
                    if (method == "O" || method == "B")
                        available -= Convert.ToDouble(rs.Fields.Item("OnPor").Value);
                    if (method == "A" || method == "B")
                        available -= Convert.ToDouble(rs.Fields.Item("AllocQty").Value);
                    batches.Add(Tuple.Create(batch, available));
                }
            }
            var pickedItems = (PickOrderPickedItems)order.PickedItems;
            foreach (var batch in batches)
            {
                if (open <= 0)
                    break;
                double take = Math.Min(open, batch.Item2);
                if (take <= 0)
                    continue;
                var existing = (PickOrderPickedItems)picked.FirstOrDefault(p => p.U_ReqItmLn == line.U_LineNum && string.Equals(p.U_BnDistNumber, batch.Item1, StringComparison.InvariantCultureIgnoreCase));
                if (existing == null)
                {
                    if (pickedItems.Count > 0)
                    {
                        pickedItems.SetCurrentLine(pickedItems.Count - 1);
                        if (pickedItems.IsRowFilled())
                            pickedItems.Add();
                    }
                    else
                    {
                        pickedItems.Add();
                    }
                    var row = (IPickOrderPickedItems)pickedItems;
                    row.U_BnDistNumber = batch.Item1;
                    row.U_Issued = "N";
                    row.U_ItemCode = line.U_ItemCode;
                    row.U_Revision = line.U_Revision;
                    row.U_ReqItmLn = line.U_LineNum;
                    row.U_Quantity = take;
                    existing = (PickOrderPickedItems)pickedItems.Childs[pickedItems.CurrentPos];
                }
                else
                {
                    ((IPickOrderPickedItems)existing).U_Quantity += take;
                }
                try
                {
                    existing.AutoAllocateBins();
                }
                catch (AutoAllocateBinsException)
                {
                }
                open -= take;
            }
        }
    }
}
