using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    partial class ItemsCFLEventHandler
    {
        // The cell that had the focus in the document's item matrix when the item list closed;
        // RevisionCodeOnSAPDocumentsEventHandler puts the focus back there.
        internal static CellPosition position;

        internal partial class Revision
        {
            public string Code { get; set; }
            public string Name { get; set; }
        }
    }
}
