// Stand-in for the ERP's DI API (SAPbobsCOM): the inventory counting (OINC/INC1), inventory posting (OIQR/IQR1) and
// inventory opening balance (OIQI/IQI1) documents (reached through the company service's services in the DI API) as
// the client's screens save them: the header with the next DocEntry and DocNum, and its lines. Only an opening balance
// moves stock: it brings its lines' quantities, batches and serial numbers in, as a receipt does.

using System.Collections.Generic;
using System.Globalization;

namespace SAPbobsCOM
{
    public partial class InventoryCountingDocument : DiRecord
    {
        internal const BoObjectTypes Counting = (BoObjectTypes)1470000065;
        internal const BoObjectTypes Posting = (BoObjectTypes)10000071;
        internal const BoObjectTypes OpeningBalance = (BoObjectTypes)310000001;
        private readonly BoObjectTypes type;
        private readonly InventoryCountingDocument_Lines lines;

        internal InventoryCountingDocument(Company company, BoObjectTypes type) : base(company)
        {
            this.type = type;
            lines = new InventoryCountingDocument_Lines(type == Counting ? "INC1" : type == Posting ? "IQR1" : "IQI1");
        }

        internal override string HeaderTable { get { return type == Counting ? "OINC" : type == Posting ? "OIQR" : "OIQI"; } }
        internal override string KeyColumn { get { return "DocEntry"; } }
        internal override string ObjectCode { get { return ((int)type).ToString(CultureInfo.InvariantCulture); } }
        internal override IEnumerable<DiRowLines> LineSets { get { yield return lines; } }

        internal override object BeforeAdd(NpgsqlCommandFactory f)
        {
            int id = NextKey(f, HeaderTable, "DocEntry");
            S("DocEntry", id);
            S("DocNum", NextKey(f, HeaderTable, "DocNum"));
            return id;
        }

        internal override void AfterAdd(NpgsqlCommandFactory f, object key)
        {
            if (type == OpeningBalance)
                Stock.Post(f, Company, HeaderTable, new Dictionary<string, object>(Row) { ["ObjType"] = ObjectCode }, lines);
        }
    }

    public partial class InventoryCountingDocument_Lines : KeyedLines
    {
        private readonly string table;

        internal InventoryCountingDocument_Lines(string table)
        {
            this.table = table;
        }

        internal override string Table { get { return table; } }
        internal override string KeyColumn { get { return "DocEntry"; } }
        internal override string OrderColumn { get { return "LineNum"; } }
    }
}
