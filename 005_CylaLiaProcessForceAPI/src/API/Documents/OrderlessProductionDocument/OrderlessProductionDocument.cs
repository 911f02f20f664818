/*
 * Models an orderless production document as a header bean with one registered line collection.
 * Picking a template through U_TemplateCode copies that template's line fields into the document's
 * lines at the end of the existing ones. The quantity, warehouse, price and linked document fields
 * are left for the caller to fill. The document loads its template through a second bean that
 * shares the same token.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument
{
    /// <summary>Orderless production document (UDO and header DORBEFEN_OPRD, lines DORBEFEN_PRD1).</summary>
    public interface IOrderlessProductionDocument : IUDOBean, UIUDOBean
    {
        int DocEntry { get; set; }
        int DocNum { get; set; }
        string U_TemplateCode { get; set; }
        string U_Remarks { get; set; }
        string U_Shift { get; set; }
        DateTime U_Date { get; set; }
        DateTime U_PostingDate { get; set; }
        IOrderlessProductionDocumentLines Lines { get; }
    }

    /// <summary>Lines of the document (table DORBEFEN_PRD1); as a collection, the current line.</summary>
    public interface IOrderlessProductionDocumentLines : IUDOChildBean, IEnumerable<IOrderlessProductionDocumentLines>
    {
        string U_ItemCode { get; set; }
        string U_RevCode { get; set; }
        string U_RtgCode { get; set; }
        string U_ItemType { get; set; }
        string U_BomCode { get; set; }
        int U_BaseLine { get; set; }
        double U_Qty { get; set; }
        string U_WhsCode { get; set; }
        string U_Classification { get; set; }
        int U_DocEntry { get; set; }
        int U_DocNum { get; set; }
        int U_MorLine { get; set; }
        double U_Price { get; set; }
        bool IsRowFilled();
    }

    /// <summary>
    /// The attribute lists several object type constants for this one class.
    /// </summary>
    [UDOObject(ObjectTypes.OrderlessProductionDocument, ObjectTypes.DORBEFEN_OPRD_UDO, ObjectTypes.OrderlessProduction, ObjectTypes.otOrderlessProdcutionDocument)]
    public class OrderlessProductionDocument : UDOBean, IOrderlessProductionDocument
    {
        /// <summary>
        /// A single object is both the line collection and its current row, so writes go to
        /// whichever row SetCurrentLine last selected.
        /// </summary>
        private readonly OrderlessProductionDocumentLines lines;

        public OrderlessProductionDocument(string token) : base(token)
        {
            // The lines are registered as a child named "Lines", so they are handled together with
            // the header.
            lines = RegisterChild(new OrderlessProductionDocumentLines(this), "Lines");
        }

        /// <summary>
        /// The object code and the header table name differ here (DORBEFEN_OlProd against
        /// DORBEFEN_OPRD), so neither can be derived from the other.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_OlProd"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPRD"; }
        }

        /// <summary>
        /// The header is keyed by DocEntry, unlike the template, which does not override KeyName.
        /// </summary>
        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// Set runs before the copy, so the code is stored even when the template is then not
        /// found. Each assignment of a code that loads runs the copy again.
        /// </summary>
        public string U_TemplateCode { get { return Get<string>(); } set { Set(value); TakeTemplateLines(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_Shift { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_Date { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_PostingDate { get { return Get<DateTime>(); } set { Set(value); } }

        public IOrderlessProductionDocumentLines Lines
        {
            get { return lines; }
        }

        /// <summary>
        /// A template chosen (the screen's pick) brings in its lines after those the document has: item, revision,
        /// routing, item type, bill of materials and base line; the quantity and warehouse are the user's.
        /// </summary>
        private void TakeTemplateLines(string templateCode)
        {
            // The template bean reuses this document's Token.
            var template = new OrderlessProductionTemplate.OrderlessProductionTemplate(Token);
            // The method returns with no change when the code is empty or GetByKey returns
            // anything other than 0.
            if (string.IsNullOrEmpty(templateCode) || template.GetByKey(templateCode) != 0) return;
            foreach (OrderlessProductionTemplate.IOrderlessProductionTemplateLines line in template.Lines)
            {
                // The cursor is moved to the last row on every pass, so each template line is
                // written after the rows that are already there.
                if (lines.Count > 0) lines.SetCurrentLine(lines.Count - 1);
                // A filled last row gets a new row after it, and an unfilled last row is
                // overwritten instead. For example, with 2 rows where the second is filled, the
                // first template line goes into a new third row.
                if (lines.Count > 0 && lines.IsRowFilled()) lines.Add();
                // Only these six fields are copied. Quantity, warehouse, classification, the
                // document links and price keep whatever the row already held.
                lines.U_ItemCode = line.U_ItemCode;
                lines.U_RevCode = line.U_RevCode;
                lines.U_RtgCode = line.U_RtgCode;
                lines.U_ItemType = line.U_ItemType;
                lines.U_BomCode = line.U_BomCode;
                lines.U_BaseLine = line.U_BaseLine;
            }
        }
    }

    /// <summary>
    /// Row fields of DORBEFEN_PRD1, read and written on the current row of the collection.
    /// </summary>
    public class OrderlessProductionDocumentLines : ChildBeans<IOrderlessProductionDocumentLines>, IOrderlessProductionDocumentLines
    {
        public OrderlessProductionDocumentLines(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_PRD1"; }
        }

        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemType { get { return Get<string>(); } set { Set(value); } }
        public string U_BomCode { get { return Get<string>(); } set { Set(value); } }
        public int U_BaseLine { get { return Get<int>(); } set { Set(value); } }
        public double U_Qty { get { return Get<double>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Classification { get { return Get<string>(); } set { Set(value); } }
        public int U_DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int U_DocNum { get { return Get<int>(); } set { Set(value); } }
        public int U_MorLine { get { return Get<int>(); } set { Set(value); } }
        public double U_Price { get { return Get<double>(); } set { Set(value); } }
    }
}
