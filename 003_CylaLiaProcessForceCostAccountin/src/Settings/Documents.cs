/*
 * Maps a DI API object type to its cost accounting settings when constructed. Purchase invoices,
 * goods receipt POs and goods issues each get an active Document holding its lines table and
 * object type number. The result is exposed only through the read-only IDocument interface, so
 * callers cannot change it.
 */
using CylaLia.ProcessForce.API;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.CostAccounting.Settings
{
    public class Documents
    {
        BoObjectTypes objectType;
        Document document;
        public IDocument Document
        {
            get { return document; }
        }

        public Documents(BoObjectTypes objectType)
        {
            this.objectType = objectType;
            SetDocuments(objectType);
        }

        void SetDocuments(BoObjectTypes objectType)
        {
            // Any other object type matches no case and leaves document null, so Document returns
            // null and callers must check for it.
            switch(objectType)
            {
                case BoObjectTypes.oPurchaseInvoices:
                document = SetAPInvoice();
                break;
                case BoObjectTypes.oPurchaseDeliveryNotes:
                document = SetGoodsReceiptPO();
                break;
                case BoObjectTypes.oInventoryGenExit:
                document = SetGoodsIssue();
                break;
            }
        }

        Document SetAPInvoice()
        {
            // ObjectTypeNumber keeps the object type code as a string, "18" here, next to the
            // lines table PCH1.
            return new Document
            {
                Active = true,
                DocumentLinesTable = "PCH1",
                ObjectType = BoObjectTypes.oPurchaseInvoices,
                ObjectTypeNumber = "18"
            };
        }

        Document SetGoodsReceiptPO()
        {
            return new Document
            {
                Active = true,
                DocumentLinesTable = "PDN1",
                ObjectType = BoObjectTypes.oPurchaseDeliveryNotes,
                ObjectTypeNumber = "20"
            };
        }

        Document SetGoodsIssue()
        {
            return new Document
            {
                Active = true,
                DocumentLinesTable = "IGE1",
                ObjectType = BoObjectTypes.oInventoryGenExit,
                ObjectTypeNumber = "60"
            };
        }
    }
}
