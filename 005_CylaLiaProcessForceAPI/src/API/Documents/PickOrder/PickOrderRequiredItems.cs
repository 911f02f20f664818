using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.API.Documents.PickOrder
{
    public partial interface IPickOrderRequiredItems
    {
        /// <summary>The serials picked for the line: its picked lines (U_ReqItmLn), one serial each.</summary>
        IPickOrderSerialNumbers SerialNumbers { get; }

        /// <summary>The batches picked for the line: its picked lines (U_ReqItmLn), one batch each.</summary>
        IPickOrderBatchNumbers BatchNumbers { get; }
    }

    /// <summary>
    /// The serials of a required line as a collection with a current line: its picked lines (table
    /// DORBEFEN_POR2) followed, after Add, by one empty line; setting a field of the empty line adds
    /// the picked line (quantity 1, not issued).
    /// </summary>
    public interface IPickOrderSerialNumbers
    {
        int Count { get; }
        void SetCurrentLine(int line);
        int Add();
        /// <summary>Deletes the current line's picked line and its bin allocation.</summary>
        void Remove();
        /// <summary>The serial's batch (lot) number, U_SnLotNumber.</summary>
        string BatchID { get; set; }
        /// <summary>The internal serial number, U_SnDistNumber.</summary>
        string InterialSerialNumber { get; set; }
        /// <summary>The manufacturer's serial number, U_SnMnfNumber.</summary>
        string manufacturerSerialNumber { get; set; }
        /// <summary>The serial's system number (OSRN SysNumber), U_SnSysNumber.</summary>
        int SystemSerialNumber { get; set; }
        string Revision { get; set; }
        /// <summary>The bin the serial is taken from: the bin allocation (POR5) naming the picked line.</summary>
        int BinAbsEntry { get; set; }
        /// <summary>An issued serial (U_Issued Y) is locked.</summary>
        bool Locked { get; }
    }

    /// <summary>The batches of a required line: its picked lines (table DORBEFEN_POR2).</summary>
    public interface IPickOrderBatchNumbers
    {
        int Count { get; }
        void SetCurrentLine(int line);
        /// <summary>U_BnDistNumber.</summary>
        string BatchNumber { get; }
        double Quantity { get; }
        /// <summary>An issued batch line (U_Issued Y) is locked.</summary>
        bool Locked { get; }
    }

    public partial class PickOrderRequiredItems
    {
        public IPickOrderSerialNumbers SerialNumbers
        {
            get { return new PickOrderSerialNumbers(this); }
        }

        public IPickOrderBatchNumbers BatchNumbers
        {
            get { return new PickOrderBatchNumbers(this); }
        }
    }

    /// <summary>The picked lines of the required line (the current one of a collection, or the row).</summary>
    public abstract class PickOrderLinePicks
    {
        protected readonly PickOrderRequiredItems RequiredLine;

        /// <summary>Per pick order and required line: the current line and whether the empty line is there.</summary>
        protected class State
        {
            public int Current;
            public bool Empty = true;
            public readonly Dictionary<ChildBeans, int> Bins = new Dictionary<ChildBeans, int>();
        }

        private static readonly ConditionalWeakTable<UDOBean, Dictionary<string, State>> states =
            new ConditionalWeakTable<UDOBean, Dictionary<string, State>>();

        protected PickOrderLinePicks(PickOrderRequiredItems requiredLine)
        {
            RequiredLine = requiredLine;
        }

        protected int LineNum
        {
            get { return ((IPickOrderRequiredItems)RequiredLine).U_LineNum; }
        }

        protected PickOrderPickedItems Picked
        {
            get { return (PickOrderPickedItems)((IPickOrder)RequiredLine.MasterBean).PickedItems; }
        }

        protected List<PickOrderPickedItems> Rows
        {
            get
            {
                int lineNum = LineNum;
                return Picked.Childs.Cast<PickOrderPickedItems>().Where(p => p.U_ReqItmLn == lineNum && p.IsRowFilled()).ToList();
            }
        }

        protected State LineState(string kind)
        {
            Dictionary<string, State> byLine = states.GetOrCreateValue(RequiredLine.MasterBean);
            string key = kind + "|" + LineNum;
            State state;
            if (!byLine.TryGetValue(key, out state))
            {
                state = new State();
                byLine[key] = state;
            }
            return state;
        }
    }

    public class PickOrderSerialNumbers : PickOrderLinePicks, IPickOrderSerialNumbers
    {
        public PickOrderSerialNumbers(PickOrderRequiredItems requiredLine) : base(requiredLine)
        {
        }

        private State Line
        {
            get { return LineState("S"); }
        }

        public int Count
        {
            get { return Rows.Count + (Line.Empty ? 1 : 0); }
        }

        public void SetCurrentLine(int line)
        {
            if (line < 0 || line >= Count)
                throw new ArgumentOutOfRangeException("line", line, string.Format("The serials of line {0} are {1}.", LineNum, Count));
            Line.Current = line;
        }

        public int Add()
        {
            State state = Line;
            state.Empty = true;
            state.Current = Rows.Count;
            return 1;
        }

        public void Remove()
        {
            PickOrderPickedItems row = CurrentRow(false);
            if (row == null)
                return;
            int lineId = ((IPickOrderPickedItems)row).U_LineNum;
            var allocations = (PickOrderBinAllocations)((IPickOrder)RequiredLine.MasterBean).BinAllocations;
            for (int i = allocations.Count - 1; lineId != 0 && i >= 0; i--)
            {
                if (((IPickOrderBinAllocations)allocations.Childs[i]).U_SnAndBnLine == lineId)
                    allocations.DelRowAtPos(i);
            }
            Line.Bins.Remove(row);
            Picked.DelRowAtPos(Picked.Childs.IndexOf(row));
            State state = Line;
            state.Current = Math.Max(0, Math.Min(state.Current, Count - 1));
        }

        /// <summary>The current line's picked line; on the empty line null, or (create) a new picked line.</summary>
        private PickOrderPickedItems CurrentRow(bool create)
        {
            List<PickOrderPickedItems> rows = Rows;
            State state = Line;
            if (state.Current < rows.Count)
                return rows[state.Current];
            if (!create)
                return null;
            PickOrderPickedItems picked = Picked;
            picked.Add();
            picked.U_ReqItmLn = LineNum;
            picked.U_ItemCode = RequiredLine.U_ItemCode;
            picked.U_Quantity = 1;
            picked.U_Issued = "N";
            state.Empty = false;
            state.Current = rows.Count;
            return (PickOrderPickedItems)picked.Childs[picked.Childs.Count - 1];
        }

        private T Read<T>(Func<PickOrderPickedItems, T> get)
        {
            PickOrderPickedItems row = CurrentRow(false);
            return row == null ? default(T) : get(row);
        }

        public string BatchID
        {
            get { return Read(r => r.U_SnLotNumber); }
            set { CurrentRow(true).U_SnLotNumber = value; }
        }

        public string InterialSerialNumber
        {
            get { return Read(r => r.U_SnDistNumber); }
            set { CurrentRow(true).U_SnDistNumber = value; }
        }

        public string manufacturerSerialNumber
        {
            get { return Read(r => r.U_SnMnfNumber); }
            set { CurrentRow(true).U_SnMnfNumber = value; }
        }

        public int SystemSerialNumber
        {
            get { return Read(r => r.U_SnSysNumber); }
            set { CurrentRow(true).U_SnSysNumber = value; }
        }

        public string Revision
        {
            get { return Read(r => r.U_Revision); }
            set { CurrentRow(true).U_Revision = value; }
        }

        public bool Locked
        {
            get { return Read(r => r.U_Issued == "Y"); }
        }

        // A picked line not saved yet has no line number (LineId) for an allocation to name: its
        // bin is kept with the line here until then.
        public int BinAbsEntry
        {
            get
            {
                PickOrderPickedItems row = CurrentRow(false);
                if (row == null)
                    return 0;
                int lineId = ((IPickOrderPickedItems)row).U_LineNum;
                if (lineId == 0)
                {
                    int bin;
                    return Line.Bins.TryGetValue(row, out bin) ? bin : 0;
                }
                IPickOrderBinAllocations allocation = ((IPickOrder)RequiredLine.MasterBean).BinAllocations.FirstOrDefault(a => a.U_SnAndBnLine == lineId);
                return allocation == null ? 0 : allocation.U_BinAbsEntry;
            }
            set
            {
                PickOrderPickedItems row = CurrentRow(true);
                int lineId = ((IPickOrderPickedItems)row).U_LineNum;
                if (lineId == 0)
                {
                    Line.Bins[row] = value;
                    return;
                }
                var allocations = (PickOrderBinAllocations)((IPickOrder)RequiredLine.MasterBean).BinAllocations;
                int position = allocations.Childs.Cast<IPickOrderBinAllocations>().ToList().FindIndex(a => a.U_SnAndBnLine == lineId);
                if (position >= 0)
                {
                    allocations.SetCurrentLine(position);
                }
                else
                {
                    allocations.Add();
                    allocations.U_SnAndBnLine = lineId;
                }
                allocations.U_BinAbsEntry = value;
                allocations.U_Quantity = row.U_Quantity;
            }
        }
    }

    public class PickOrderBatchNumbers : PickOrderLinePicks, IPickOrderBatchNumbers
    {
        public PickOrderBatchNumbers(PickOrderRequiredItems requiredLine) : base(requiredLine)
        {
        }

        public int Count
        {
            get { return Rows.Count; }
        }

        public void SetCurrentLine(int line)
        {
            if (line < 0 || line >= Count)
                throw new ArgumentOutOfRangeException("line", line, string.Format("The batches of line {0} are {1}.", LineNum, Count));
            LineState("B").Current = line;
        }

        private PickOrderPickedItems Row
        {
            get { return Rows[LineState("B").Current]; }
        }

        public string BatchNumber
        {
            get { return Row.U_BnDistNumber; }
        }

        public double Quantity
        {
            get { return Row.U_Quantity; }
        }

        public bool Locked
        {
            get { return Row.U_Issued == "Y"; }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.PickOrder
{
    public partial class PickOrderRequiredItems
    {
        /// <summary>
        /// For the line (the current one of the collection): the bin allocations (table DORBEFEN_POR5,
        /// U_SnAndBnLine naming a picked line) of each of its picked lines not issued yet are brought to
        /// that line's quantity: an excess is taken off its last allocations, a shortfall goes to the
        /// item's default bin in the line's source warehouse (an allocation of that bin grows, else one
        /// is added). Nothing when the warehouse manages no bin locations; a shortfall stays when no
        /// default bin is set. A picked line not saved yet (no line number) keeps its bin on the
        /// serials' line (PickOrderSerialNumbers).
        /// </summary>
        public void SetBinAllocations()
        {
            var order = (IPickOrder)MasterBean;
            string token = MasterBean.Token;
            string whsCode = U_SrcWhsCode;
            int lineNum = ((IPickOrderRequiredItems)this).U_LineNum;
            if (string.IsNullOrEmpty(U_ItemCode) || string.IsNullOrEmpty(whsCode) || !ItemUtils.CkeckBinEbabledWarehouse(token, whsCode))
                return;
            int defaultBin = ItemUtils.GetDefaultItemBinLocationForWarehouse(token, whsCode, U_ItemCode);
            var allocations = (PickOrderBinAllocations)order.BinAllocations;

            foreach (IPickOrderPickedItems picked in order.PickedItems.Where(p => p.U_ReqItmLn == lineNum && p.U_Issued != "Y" && ((PickOrderPickedItems)p).IsRowFilled()).ToList())
            {
                int pickedLine = picked.U_LineNum;
                if (pickedLine == 0)
                    continue;
                List<IPickOrderBinAllocations> own = allocations.Childs.Cast<IPickOrderBinAllocations>().Where(a => a.U_SnAndBnLine == pickedLine && a.U_BinAbsEntry != 0).ToList();
                double excess = own.Sum(a => a.U_Quantity) - picked.U_Quantity;
                for (int i = own.Count - 1; i >= 0 && excess > 0; i--)
                {
                    int position = allocations.Childs.IndexOf((PickOrderBinAllocations)own[i]);
                    allocations.SetCurrentLine(position);
                    if (allocations.U_Quantity <= excess)
                    {
                        excess -= allocations.U_Quantity;
                        allocations.DelRowAtPos(position);
                    }
                    else
                    {
                        allocations.U_Quantity -= excess;
                        excess = 0;
                    }
                }
                if (excess >= 0 || defaultBin <= 0)
                    continue;
                IPickOrderBinAllocations onDefault = own.FirstOrDefault(a => a.U_BinAbsEntry == defaultBin);
                if (onDefault != null)
                {
                    allocations.SetCurrentLine(allocations.Childs.IndexOf((PickOrderBinAllocations)onDefault));
                    allocations.U_Quantity -= excess;
                    continue;
                }
                // A trailing empty allocation line is filled; after a filled one a line is added.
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
                allocations.U_BinAbsEntry = defaultBin;
                allocations.U_SnAndBnLine = pickedLine;
                allocations.U_Quantity = -excess;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.PickOrder
{
    public partial class PickOrderRequiredItems
    {
        /// <summary>
        /// The name of the branch of the line's source warehouse (shown, not stored: the line's table
        /// has no branch field); a value set is the one the warehouse gives, so setting it keeps nothing.
        /// </summary>
        public string Branch
        {
            get { return string.IsNullOrEmpty(U_SrcWhsCode) ? string.Empty : ItemUtils.GetBranchName(MasterBean.Token, U_SrcWhsCode); }
            set { }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.PickOrder
{
    public partial interface IPickOrderRequiredItems
    {
        /// <summary>The pick order's DocEntry (the line's document).</summary>
        int DocEntry { get; }
    }

    public partial interface IPickOrderPickedItems
    {
        /// <summary>The pick order's DocEntry (the line's document).</summary>
        int DocEntry { get; }
    }

    public partial class PickOrderRequiredItems
    {
        // Not a field of the line: the document's key (kept out of the field list).
        int IPickOrderRequiredItems.DocEntry { get { return ((IPickOrder)MasterBean).DocEntry; } }

        /// <summary>How the line's item is managed: S by serial numbers, B by batches, N neither.</summary>
        public string GetItemManageType()
        {
            return ItemUtils.GetItemManageType(MasterBean.Token, U_ItemCode);
        }
    }

    public partial class PickOrderPickedItems
    {
        // Not a field of the line: the document's key (kept out of the field list).
        int IPickOrderPickedItems.DocEntry { get { return ((IPickOrder)MasterBean).DocEntry; } }
    }
}
