// Stand-in for the ERP's DI API (SAPbobsCOM): an inventory revaluation (OMRV) with its lines (MRV1),
// as the add-on adds one. A price change (RevalType "P", the default) sets the item's cost (AvgPrice)
// to the line's price: in the line's warehouse when it names one, otherwise on the item and in each of
// its warehouses. No journal entry is posted.

using System;
using System.Collections.Generic;

namespace SAPbobsCOM
{
    public partial class MaterialRevaluation
    {
        private readonly MaterialRevaluation_lines lines = new MaterialRevaluation_lines();

        internal override IEnumerable<DiRowLines> LineSets { get { yield return lines; } }

        public int DocNum { get { return G("DocNum", 0); } }
        public string RevalType { get { return G("RevalType", "P"); } set { S("RevalType", value); } }
        public MaterialRevaluation_lines Lines { get { return lines; } }

        internal override object BeforeAdd(NpgsqlCommandFactory f)
        {
            int id = NextKey(f, HeaderTable, "DocEntry");
            S("DocEntry", id);
            S("DocNum", NextKey(f, HeaderTable, "DocNum"));
            if (!Row.ContainsKey("DocDate")) S("DocDate", DateTime.Now.Date);
            if (!Row.ContainsKey("RevalType")) S("RevalType", "P");
            return id;
        }

        internal override void AfterAdd(NpgsqlCommandFactory f, object key)
        {
            if (G("RevalType", "P") != "P")
            {
                return;
            }
            foreach (var row in lines.Rows)
            {
                string itemCode = RowValues.Get(row, "ItemCode", string.Empty);
                string whsCode = RowValues.Get(row, "WhsCode", string.Empty);
                decimal price = Convert.ToDecimal(RowValues.Get(row, "Price", 0d));
                if (whsCode.Length > 0)
                {
                    f.Execute("UPDATE \"OITW\" SET \"AvgPrice\" = @p0 WHERE \"ItemCode\" = @p1 AND \"WhsCode\" = @p2", price, itemCode, whsCode);
                }
                else
                {
                    f.Execute("UPDATE \"OITM\" SET \"AvgPrice\" = @p0 WHERE \"ItemCode\" = @p1", price, itemCode);
                    f.Execute("UPDATE \"OITW\" SET \"AvgPrice\" = @p0 WHERE \"ItemCode\" = @p1", price, itemCode);
                }
            }
        }
    }

    public partial class MaterialRevaluation_lines : KeyedLines
    {
        internal override string Table { get { return "MRV1"; } }
        internal override string KeyColumn { get { return "DocEntry"; } }
        internal override string OrderColumn { get { return "LineNum"; } }

        public string ItemCode { get { return G("ItemCode", string.Empty); } set { S("ItemCode", value); } }
        public string WarehouseCode { get { return G("WhsCode", string.Empty); } set { S("WhsCode", value); } }
        public double Price { get { return G("Price", 0d); } set { S("Price", value); } }
    }
}
