/*
 * Mutable settings record implementing IDocument; Documents fills one in for each supported object
 * type and exposes it read-only.
 */
using CylaLia.ProcessForce.API;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.CostAccounting.Settings
{
    class Document : IDocument
    {
        public bool Active { get; set; }
        public string DocumentLinesTable { get; set; }
        public BoObjectTypes ObjectType { get; set; }
        public string ObjectTypeNumber { get; set; }
    }
}
