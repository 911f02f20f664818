using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Tools.MRP.Data;

namespace CylaLia.ProcessForce.API.Tools.MRP.Obj
{
    /// <summary>The MRP path of one item: its entries in date order.</summary>
    public interface IPathItem
    {
        string ItemCode { get; }
        MRPQueue Queue { get; }
    }

    public class PathItem : IPathItem
    {
        public PathItem(string itemCode)
        {
            ItemCode = itemCode;
        }

        public string ItemCode { get; }
        public MRPQueue Queue { get; } = new MRPQueue();
    }

    /// <summary>
    /// Entries of an item in date order (supply before demand on the same date), balanced from the
    /// on-hand stock: entries dated before the start date are obsolete (ObsoleteList), the others
    /// are current (List).
    /// </summary>
    public class MRPQueue
    {
        private readonly List<MRPEntity> entries = new List<MRPEntity>();

        public List<IMRPEntity> List { get; private set; } = new List<IMRPEntity>();
        public List<IMRPEntity> ObsoleteList { get; private set; } = new List<IMRPEntity>();

        public void Add(MRPEntity entity)
        {
            entries.Add(entity);
        }

        /// <summary>Orders the entries and sets each one's stock before and after it.</summary>
        public void Calculate(decimal onHand, DateTime startDate)
        {
            var ordered = entries.OrderBy(e => e.Date).ThenBy(e => e.Direction == Direction.In ? 0 : 1).ToList();
            decimal stock = onHand;
            foreach (var e in ordered)
            {
                e.In_StockQuantity = stock;
                stock += e.Direction == Direction.In ? e.Quantity : -e.Quantity;
                e.FreeQuantity = stock;
            }
            ObsoleteList = ordered.Where(e => e.Date < startDate).Cast<IMRPEntity>().ToList();
            List = ordered.Where(e => e.Date >= startDate).Cast<IMRPEntity>().ToList();
        }
    }
}
