/*
 * Read-only view of a document type's cost accounting settings, as returned by Documents.Document.
 */
using CylaLia.ProcessForce.API;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.CostAccounting.Settings
{
    public interface IDocument
    {
        bool Active { get; }
        string DocumentLinesTable { get; }
        BoObjectTypes ObjectType { get; }
        string ObjectTypeNumber { get; }
    }
}
