// Stand-in for the ERP's DI API (SAPbobsCOM): the journal entry an added goods issue, goods receipt PO or A/P invoice
// posts (OJDT/JDT1, transaction type the document's object type, created by the document): for each line with a value
// and its accounts, the value on the line's debit account with the line's distribution rules, against its credit account.
// - Goods issue: a stock item's quantity in the inventory unit at its average cost in its warehouse, else the item's;
//   debit the line's account, else the item group's expense account; credit the group's inventory account.
// - Goods receipt PO: a stock item's line total (quantity at the price after discount); debit the line's account, else
//   the group's inventory account; credit the group's allocation account.
// - A/P invoice: the line total; debit the group's allocation account where the line is based on a goods receipt PO,
//   else the line's account, else the group's inventory account (a non-stock item: its expense account); credit the
//   vendor's payable account, in one line of the total.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SAPbobsCOM
{
    internal static class JournalPosting
    {
        private const string LineTotal = "ROUND(L.\"Quantity\" * COALESCE(NULLIF(L.\"Price\", 0), L.\"PriceBefDi\" * (1 - L.\"DiscPrcnt\" / 100)), 2)";
        private const string Rules = "L.\"OcrCode\", L.\"OcrCode2\", L.\"OcrCode3\", L.\"OcrCode4\", L.\"OcrCode5\"";
        private const string Group = " JOIN \"OITB\" G ON G.\"ItmsGrpCod\" = I.\"ItmsGrpCod\" ";

        private static readonly Dictionary<string, string> Lines = new Dictionary<string, string>
        {
            { "OIGE", "SELECT ROUND(L.\"InvQty\" * COALESCE(NULLIF(W.\"AvgPrice\", 0), I.\"AvgPrice\"), 2) AS \"Value\", "
                + "COALESCE(NULLIF(L.\"AcctCode\", ''), G.\"ExpensesAc\") AS \"Debit\", G.\"BalInvntAc\" AS \"Credit\", " + Rules + " FROM \"IGE1\" L "
                + "JOIN \"OITM\" I ON I.\"ItemCode\" = L.\"ItemCode\" AND I.\"InvntItem\" = 'Y'" + Group
                + "LEFT JOIN \"OITW\" W ON W.\"ItemCode\" = L.\"ItemCode\" AND W.\"WhsCode\" = L.\"WhsCode\" WHERE L.\"DocEntry\" = @p0 ORDER BY L.\"LineNum\"" },
            { "OPDN", "SELECT " + LineTotal + " AS \"Value\", COALESCE(NULLIF(L.\"AcctCode\", ''), G.\"BalInvntAc\") AS \"Debit\", G.\"TransferAc\" AS \"Credit\", " + Rules
                + " FROM \"PDN1\" L JOIN \"OITM\" I ON I.\"ItemCode\" = L.\"ItemCode\" AND I.\"InvntItem\" = 'Y'" + Group + "WHERE L.\"DocEntry\" = @p0 ORDER BY L.\"LineNum\"" },
            { "OPCH", "SELECT " + LineTotal + " AS \"Value\", CASE WHEN L.\"BaseType\" = 20 THEN G.\"TransferAc\" ELSE COALESCE(NULLIF(L.\"AcctCode\", ''), "
                + "CASE WHEN I.\"InvntItem\" = 'Y' THEN G.\"BalInvntAc\" ELSE G.\"ExpensesAc\" END) END AS \"Debit\", C.\"DebPayAcct\" AS \"Credit\", " + Rules
                + " FROM \"PCH1\" L JOIN \"OPCH\" H ON H.\"DocEntry\" = L.\"DocEntry\" JOIN \"OCRD\" C ON C.\"CardCode\" = H.\"CardCode\" "
                + "JOIN \"OITM\" I ON I.\"ItemCode\" = L.\"ItemCode\"" + Group + "WHERE L.\"DocEntry\" = @p0 ORDER BY L.\"LineNum\"" },
        };

        internal static void Post(NpgsqlCommandFactory f, Company company, string headerTable, int docEntry)
        {
            if (!Lines.ContainsKey(headerTable))
            {
                return;
            }
            var lines = Sql.Rows(f, Lines[headerTable], docEntry)
                .Where(l => Convert.ToDecimal(l["Value"] ?? 0m) > 0 && Sql.Str(l["Debit"]).Length > 0 && Sql.Str(l["Credit"]).Length > 0).ToList();
            if (lines.Count == 0)
            {
                return;
            }
            var doc = Sql.Rows(f, "SELECT \"DocNum\", \"DocDate\", \"JrnlMemo\", \"ObjType\", \"CardCode\" FROM " + Sql.Q(headerTable) + " WHERE \"DocEntry\" = @p0", docEntry)[0];
            int transId = DiRecord.NextKey(f, "OJDT", "TransId");
            string baseRef = Convert.ToString(doc["DocNum"]);
            string transType = Sql.Str(doc["ObjType"]);
            decimal total = lines.Sum(l => Convert.ToDecimal(l["Value"]));
            f.Execute("INSERT INTO \"OJDT\" (\"TransId\", \"Number\", \"TransType\", \"BaseRef\", \"CreatedBy\", \"RefDate\", \"DueDate\", \"TaxDate\", \"Memo\", \"LocTotal\", \"UserSign\", \"CreateDate\") "
                + "VALUES (@p0, @p1, @p9, @p2, @p3, @p4, @p4, @p4, @p5, @p6, @p7, @p8)",
                transId, DiRecord.NextKey(f, "OJDT", "Number"), baseRef, docEntry, doc["DocDate"], Sql.Str(doc["JrnlMemo"]),
                total, company.UserSignature, DateTime.Now.Date, transType);
            int lineId = 0;
            Action<string, string, decimal, decimal, Dictionary<string, object>> line = (account, shortName, debit, credit, rules) =>
                f.Execute("INSERT INTO \"JDT1\" (\"TransId\", \"Line_ID\", \"Account\", \"ShortName\", \"Debit\", \"Credit\", \"RefDate\", \"DueDate\", \"TaxDate\", "
                    + "\"ProfitCode\", \"OcrCode2\", \"OcrCode3\", \"OcrCode4\", \"OcrCode5\", \"TransType\", \"BaseRef\", \"CreatedBy\") "
                    + "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p6, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14)",
                    transId, lineId++, account, shortName, debit, credit, doc["DocDate"],
                    rules?["OcrCode"], rules?["OcrCode2"], rules?["OcrCode3"], rules?["OcrCode4"], rules?["OcrCode5"], transType, baseRef, docEntry);
            // The A/P invoice's vendor takes the total in one line, on the vendor's code.
            bool vendor = headerTable == "OPCH";
            foreach (var l in lines)
            {
                decimal value = Convert.ToDecimal(l["Value"]);
                line(Sql.Str(l["Debit"]), Sql.Str(l["Debit"]), value, 0m, l);
                if (!vendor)
                {
                    line(Sql.Str(l["Credit"]), Sql.Str(l["Credit"]), 0m, value, null);
                }
            }
            if (vendor)
            {
                line(Sql.Str(lines[0]["Credit"]), Sql.Str(doc["CardCode"]), 0m, total, null);
            }
            f.Execute("UPDATE " + Sql.Q(headerTable) + " SET \"TransId\" = @p1 WHERE \"DocEntry\" = @p0", docEntry, transId);
        }
    }
}
