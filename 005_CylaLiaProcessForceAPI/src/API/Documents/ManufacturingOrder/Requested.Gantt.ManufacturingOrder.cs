using System;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Tools.MRP.Obj;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    /// <summary>Members the Gantt screens read: status, quantity and required date (the relation diagrams), priority (the shortage view).</summary>
    public partial interface IManufacturingOrder
    {
        ManufacturingOrderStatus U_Status { get; set; }
        double U_Quantity { get; set; }
        DateTime U_RequiredDate { get; set; }
    }

    /// <summary>The order is also an MRP document header (the shortage view shows its status and item).</summary>
    public partial class ManufacturingOrder : IDocHeader
    {
        public ManufacturingOrderStatus U_Status { get { return Get<ManufacturingOrderStatus>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public DateTime U_RequiredDate { get { return Get<DateTime>(); } set { Set(value); } }
        public int Priority { get; set; }

        string IDocHeader.DocType
        {
            get { return "ManufacturingOrder"; }
        }

        string IDocHeader.Key
        {
            get { return DocEntry.ToString(); }
        }
    }
}
