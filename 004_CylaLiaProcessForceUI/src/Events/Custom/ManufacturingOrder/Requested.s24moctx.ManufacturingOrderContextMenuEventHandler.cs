// The fields the manufacturing order's menu handler pieces (.2, .17, .18) share: the order an entry was clicked
// on, its linked document lines and what an adjustment of one of them reads.
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    partial class ManufacturingOrderContextMenuEventHandler
    {
        /// <summary>The order the last production or adjustment entry was clicked on.</summary>
        private IManufacturingOrder manufacturingOrderUdo;
        /// <summary>The order's linked document lines, read when an adjustment is asked for.</summary>
        private List<DocumentsRecord> linkedDocuments;
        /// <summary>Whether the document line to adjust was backflushed.</summary>
        private bool backflush;
        /// <summary>The document lines still to adjust, their serial and batch numbers, and the company's unique serial setting.</summary>
        private List<DocumentsRecord> documentsToAdjust;
        private List<SerialNumber> serialNumbers;
        private List<BatchNumber> batchNumbers;
        private SAPbobsCOM.BoUniqueSerialNumber uniqueSerialNo;
    }
}
