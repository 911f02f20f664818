using System;
using CylaLia.ProcessForce.API.Tools.MRP.Data;

namespace CylaLia.ProcessForce.API.Tools.MRP.Obj
{
    /// <summary>One supply or demand of an item on a date, with the stock it meets and leaves.</summary>
    public interface IMRPEntity
    {
        DateTime Date { get; }
        decimal Quantity { get; }
        Direction Direction { get; }
        IDocLine Reference { get; }
        /// <summary>Stock of the item before this entry.</summary>
        decimal In_StockQuantity { get; }
        /// <summary>Stock of the item after this entry.</summary>
        decimal FreeQuantity { get; }
    }

    public class MRPEntity : IMRPEntity
    {
        public MRPEntity(DateTime date, decimal quantity, Direction direction, IDocLine reference)
        {
            Date = date;
            Quantity = quantity;
            Direction = direction;
            Reference = reference;
        }

        public DateTime Date { get; }
        public decimal Quantity { get; }
        public Direction Direction { get; }
        public IDocLine Reference { get; }
        public decimal In_StockQuantity { get; internal set; }
        public decimal FreeQuantity { get; internal set; }
    }
}
