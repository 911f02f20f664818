// Stand-in for the ERP's DI API (SAPbobsCOM): the journal entry an added goods issue posts (OJDT/JDT1, transaction
// type 60, created by the issue): for each line of a stock item with a cost, its value (the quantity in the inventory
// unit at the item's average cost in its warehouse, else the item's) on the line's account, else its item group's
// expense account, with the line's distribution rules, against the item group's inventory account.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SAPbobsCOM
{
    internal static class GoodsIssuePosting
    {
        internal static void Post(NpgsqlCommandFactory f, Company company, string headerTable, int docEntry)
        {
            if (headerTable != "OIGE")
            {
                return;
            }
            var lines = Sql.Rows(f, "SELECT ROUND(L.\"InvQty\" * COALESCE(NULLIF(W.\"AvgPrice\", 0), I.\"AvgPrice\"), 2) AS \"Value\", "
                + "COALESCE(NULLIF(L.\"AcctCode\", ''), G.\"ExpensesAc\") AS \"Expense\", G.\"BalInvntAc\" AS \"Stock\", "
                + "L.\"OcrCode\", L.\"OcrCode2\", L.\"OcrCode3\", L.\"OcrCode4\", L.\"OcrCode5\" FROM \"IGE1\" L "
                + "JOIN \"OITM\" I ON I.\"ItemCode\" = L.\"ItemCode\" AND I.\"InvntItem\" = 'Y' JOIN \"OITB\" G ON G.\"ItmsGrpCod\" = I.\"ItmsGrpCod\" "
                + "LEFT JOIN \"OITW\" W ON W.\"ItemCode\" = L.\"ItemCode\" AND W.\"WhsCode\" = L.\"WhsCode\" WHERE L.\"DocEntry\" = @p0 ORDER BY L.\"LineNum\"", docEntry)
                .Where(l => Convert.ToDecimal(l["Value"] ?? 0m) > 0 && Sql.Str(l["Expense"]).Length > 0 && Sql.Str(l["Stock"]).Length > 0).ToList();
            if (lines.Count == 0)
            {
                return;
            }
            var doc = Sql.Rows(f, "SELECT \"DocNum\", \"DocDate\", \"JrnlMemo\" FROM \"OIGE\" WHERE \"DocEntry\" = @p0", docEntry)[0];
            int transId = DiRecord.NextKey(f, "OJDT", "TransId");
            string baseRef = Convert.ToString(doc["DocNum"]);
            f.Execute("INSERT INTO \"OJDT\" (\"TransId\", \"Number\", \"TransType\", \"BaseRef\", \"CreatedBy\", \"RefDate\", \"DueDate\", \"TaxDate\", \"Memo\", \"LocTotal\", \"UserSign\", \"CreateDate\") "
                + "VALUES (@p0, @p1, '60', @p2, @p3, @p4, @p4, @p4, @p5, @p6, @p7, @p8)",
                transId, DiRecord.NextKey(f, "OJDT", "Number"), baseRef, docEntry, doc["DocDate"], Sql.Str(doc["JrnlMemo"]),
                lines.Sum(l => Convert.ToDecimal(l["Value"])), company.UserSignature, DateTime.Now.Date);
            int lineId = 0;
            foreach (var l in lines)
            {
                foreach (bool debit in new[] { true, false })
                {
                    string account = Sql.Str(l[debit ? "Expense" : "Stock"]);
                    f.Execute("INSERT INTO \"JDT1\" (\"TransId\", \"Line_ID\", \"Account\", \"ShortName\", \"Debit\", \"Credit\", \"RefDate\", \"DueDate\", \"TaxDate\", "
                        + "\"ProfitCode\", \"OcrCode2\", \"OcrCode3\", \"OcrCode4\", \"OcrCode5\", \"TransType\", \"BaseRef\", \"CreatedBy\") "
                        + "VALUES (@p0, @p1, @p2, @p2, @p3, @p4, @p5, @p5, @p5, @p6, @p7, @p8, @p9, @p10, '60', @p11, @p12)",
                        transId, lineId++, account, debit ? l["Value"] : 0m, debit ? 0m : l["Value"], doc["DocDate"],
                        debit ? l["OcrCode"] : null, debit ? l["OcrCode2"] : null, debit ? l["OcrCode3"] : null, debit ? l["OcrCode4"] : null, debit ? l["OcrCode5"] : null,
                        baseRef, docEntry);
                }
            }
            f.Execute("UPDATE \"OIGE\" SET \"TransId\" = @p1 WHERE \"DocEntry\" = @p0", docEntry, transId);
        }
    }
}
