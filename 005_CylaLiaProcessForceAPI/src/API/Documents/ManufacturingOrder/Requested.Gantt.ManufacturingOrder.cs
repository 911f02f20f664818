using CylaLia.ProcessForce.API.Tools.MRP.Obj;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    /// <summary>The order as an MRP document header; the shortage view reads its priority as Priority.</summary>
    public partial class ManufacturingOrder : IDocHeader
    {
        public int Priority
        {
            get { return U_Priority; }
            set { U_Priority = value; }
        }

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
