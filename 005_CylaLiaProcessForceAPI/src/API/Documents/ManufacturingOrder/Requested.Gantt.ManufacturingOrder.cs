using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Tools.MRP.Obj;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    /// <summary>Members the Gantt's shortage view reads (its priority), and the order as an MRP document header.</summary>
    public partial class ManufacturingOrder : IDocHeader
    {
        public int Priority { get { return U_Priority; } set { U_Priority = value; } }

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
