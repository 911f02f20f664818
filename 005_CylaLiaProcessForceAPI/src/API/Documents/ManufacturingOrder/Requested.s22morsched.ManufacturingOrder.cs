// The product's API (CylaLia.ProcessForce.API), written from its callers in this repo: the scheduling board's
// row edits (004 MORScheduleResultsEventHandler.4) and model, which take the order as an extended UDO (API.Core.ExtendedUDO).
namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        bool RecalcRequired();

        int U_SOEntry { get; }
    }

    public partial class ManufacturingOrder
    {
        /// <summary>
        /// The order this one is a suborder of. A judgement: no column of that name stands in 001; the board matches it
        /// with an order's DocEntry to find that order's suborders, which the order's U_ParentMorDocEntry names.
        /// </summary>
        public int U_SOEntry => U_ParentMorDocEntry;
    }
}
