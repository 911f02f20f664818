// The product's API (CylaLia.ProcessForce.API), written from its callers in this repo: the scheduling board's
// row edits (004 MORScheduleResultsEventHandler.4) and model, which take the order as an extended UDO (API.Core.IExtendedUDO).
namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        bool RecalcRequired();

        int U_SOEntry { get; }
    }

    public partial class ManufacturingOrder : API.Core.IExtendedUDO
    {
        private bool recalcRequired;

        /// <summary>Whether a field was set since the formulas were last recomputed (as the API's extended UDOs keep it).</summary>
        public bool RecalcRequired()
        {
            return recalcRequired;
        }

        /// <summary>Whether a change of the field bound to a form item calls for recalculation: a field of the order's header or lines does (as for the API's extended UDOs).</summary>
        public bool RecalcRequired(string tableName, string alias, int line)
        {
            string table = tableName.TrimStart('@');
            return table == TableName || Childs.ContainsKey(table);
        }

        protected override void FieldChanged()
        {
            recalcRequired = true;
        }

        /// <summary>
        /// The order this one is a suborder of. A judgement: no column of that name stands in 001; the board matches it
        /// with an order's DocEntry to find that order's suborders, which the order's U_ParentMorDocEntry names.
        /// </summary>
        public int U_SOEntry => U_ParentMorDocEntry;
    }
}
