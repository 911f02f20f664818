// The supplier score card's two grid queries, written from their caller (the score card screen's
// ExecuteSummaryAndDetailsQueries); no file of the repo holds their text. The details grid has twelve
// rows: a group title, then its three lines, for quality (complaints, failed QC tests, goods returns),
// deliveries (on time, early, late) and quantity (equal, over, under), each with a count and a weighted
// value for the month to date, the previous month, the year to date and the previous year. A line's
// weighted value is its weight (@DORBEFEN_CONFIG, a percentage) times its count per goods receipt PO line
// of the partner in that period, so each group's weighted values add up to at most its weights. A receipt
// line's due date and ordered quantity are those of its purchase order line (else the receipt's own);
// it is early or late by more than the card's days, under or over by more than the card's percentages.
// A complaint or QC test counts on its creation date; a QC test failed when it found defective quantity.
// The summary grid shows, per group and in total, the weights and the weighted values the caller added up.
using System;
using System.Collections.Generic;
using System.Text;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.SupplierScoreCard
{
    public class SupplierScoreCardQueries
    {
        private const string Receipts = " FROM \"OPDN\" H INNER JOIN \"PDN1\" L ON L.\"DocEntry\" = H.\"DocEntry\" "
            + "LEFT JOIN \"POR1\" P ON L.\"BaseType\" = 22 AND P.\"DocEntry\" = L.\"BaseEntry\" AND P.\"LineNum\" = L.\"BaseLine\" "
            + "WHERE H.\"CardCode\" = @card AND H.\"CANCELED\" = 'N' AND H.\"DocDate\" >= @from{0} AND H.\"DocDate\" < @to{0}";

        private const string Due = "COALESCE(P.\"ShipDate\", H.\"DocDueDate\", H.\"DocDate\")";
        private const string Ordered = "COALESCE(P.\"Quantity\", L.\"Quantity\")";

        public string GetSSCDetailsQueryString(string contractString, string coString, string fqString, string rString, string delString, string onTimeString,
            string earlyString, string lateString, string qtyString, string eqQtyString, string ovQtyString, string unQtyString, string cardCode,
            double recordComplaintsWeight, double recordFailedQctWeight, double recordReturnsWeight, double deliveryOnTimeWeight, double deliveryEarlyWeight,
            double deliveryLateWeight, double quantityEqualWeight, double quantityUnderWeight, double quantityOverWeight, int noOfDaysEarly, int noOfDaysLate,
            double separatedQtyValue, double overDeliveredQtyValue)
        {
            string early = "H.\"DocDate\" < ADD_DAYS(" + Due + ", 0 - @early)";
            string late = "H.\"DocDate\" > ADD_DAYS(" + Due + ", @late)";
            string under = "L.\"Quantity\" < " + Ordered + " * (1 - @under)";
            string over = "L.\"Quantity\" > " + Ordered + " * (1 + @over)";
            var query = new QueryManager();
            var rows = new List<string>
            {
                Title(query, 0, contractString),
                Line(query, 1, coString, recordComplaintsWeight, "SELECT COUNT(*) FROM \"@DORBEFEN_OCPL\" WHERE \"U_BpCode\" = @card AND \"U_Created\" >= @from{0} AND \"U_Created\" < @to{0}"),
                Line(query, 2, fqString, recordFailedQctWeight, "SELECT COUNT(*) FROM \"@DORBEFEN_OQCT\" WHERE \"U_BpCode\" = @card AND \"U_DefectQty\" > 0 AND \"U_Created\" >= @from{0} AND \"U_Created\" < @to{0}"),
                Line(query, 3, rString, recordReturnsWeight, "SELECT COUNT(*) FROM \"ORPD\" WHERE \"CardCode\" = @card AND \"CANCELED\" = 'N' AND \"DocDate\" >= @from{0} AND \"DocDate\" < @to{0}"),
                Title(query, 4, delString),
                Line(query, 5, onTimeString, deliveryOnTimeWeight, ReceiptLines("NOT (" + early + ") AND NOT (" + late + ")")),
                Line(query, 6, earlyString, deliveryEarlyWeight, ReceiptLines(early)),
                Line(query, 7, lateString, deliveryLateWeight, ReceiptLines(late)),
                Title(query, 8, qtyString),
                Line(query, 9, eqQtyString, quantityEqualWeight, ReceiptLines("NOT (" + under + ") AND NOT (" + over + ")")),
                Line(query, 10, ovQtyString, quantityOverWeight, ReceiptLines(over)),
                Line(query, 11, unQtyString, quantityUnderWeight, ReceiptLines(under))
            };
            query.CommandText = string.Join(" UNION ALL ", rows);
            query.AddParameter("card", cardCode ?? string.Empty);
            query.AddParameter("early", noOfDaysEarly);
            query.AddParameter("late", noOfDaysLate);
            query.AddParameter("under", separatedQtyValue);
            query.AddParameter("over", overDeliveredQtyValue);
            DateTime today = DateTime.Today;
            DateTime month = new DateTime(today.Year, today.Month, 1);
            DateTime year = new DateTime(today.Year, 1, 1);
            AddPeriod(query, 1, month, today.AddDays(1));
            AddPeriod(query, 2, month.AddMonths(-1), month);
            AddPeriod(query, 3, year, today.AddDays(1));
            AddPeriod(query, 4, year.AddYears(-1), year);
            return query.GetPreparedSQL();
        }

        public string GetSSCSummaryQueryString(string totalWeightValue, string qualityWeightValue, string deliveryWeightValue, string quantityWeightValue,
            double totalSummary, double totalWdMtdValue, double totalWdPmValue, double totalWdQyValue, double totalWdPyValue,
            double monthSummary, double complWdMtdValue, double complWdPmValue, double complWdQyValue, double complWdPyValue,
            double deliveriesSummary, double deliveryWdMtdValue, double deliveryWdPmValue, double deliveryWdQyValue, double deliveryWdPyValue,
            double qtySummary, double qtyWdMtdValue, double qtyWdPmValue, double qtyWdQyValue, double qtyWdPyValue)
        {
            var query = new QueryManager();
            var rows = new List<string>();
            var groups = new[]
            {
                new object[] { totalWeightValue, totalSummary, totalWdMtdValue, totalWdPmValue, totalWdQyValue, totalWdPyValue },
                new object[] { qualityWeightValue, monthSummary, complWdMtdValue, complWdPmValue, complWdQyValue, complWdPyValue },
                new object[] { deliveryWeightValue, deliveriesSummary, deliveryWdMtdValue, deliveryWdPmValue, deliveryWdQyValue, deliveryWdPyValue },
                new object[] { quantityWeightValue, qtySummary, qtyWdMtdValue, qtyWdPmValue, qtyWdQyValue, qtyWdPyValue }
            };
            string[] columns = { "ScoreCard", "WeightedValues", "MonthToDate", "PreviousMonth", "YearToDate", "PreviousYear" };
            for (int g = 0; g < groups.Length; g++)
            {
                var select = new StringBuilder("SELECT ");
                for (int c = 0; c < columns.Length; c++)
                {
                    string name = "s" + g + "_" + c;
                    query.AddParameter(name, groups[g][c]);
                    select.Append(c == 0 ? "" : ", ").Append(c == 0 ? "CAST(@" + name + " AS NVARCHAR(100))" : "CAST(@" + name + " AS DECIMAL(19,6))").Append(" AS \"").Append(columns[c]).Append('"');
                }
                rows.Add(select.Append(" FROM DUMMY").ToString());
            }
            query.CommandText = string.Join(" UNION ALL ", rows);
            return query.GetPreparedSQL();
        }

        private static string ReceiptLines(string condition)
        {
            return "SELECT COALESCE(SUM(CASE WHEN " + condition + " THEN 1 ELSE 0 END), 0)" + Receipts;
        }

        private static string Title(QueryManager query, int row, string caption)
        {
            query.AddParameter("c" + row, caption ?? string.Empty);
            var select = new StringBuilder("SELECT CAST(@c" + row + " AS NVARCHAR(100)) AS \"ScoreCard\"");
            for (int period = 1; period <= 4; period++)
            {
                select.Append(", CAST(NULL AS DECIMAL(19,6)) AS \"Count").Append(period).Append("\", CAST(NULL AS DECIMAL(19,6)) AS \"Weighted").Append(period).Append('"');
            }
            return select.Append(" FROM DUMMY").ToString();
        }

        private static string Line(QueryManager query, int row, string caption, double weight, string count)
        {
            query.AddParameter("c" + row, caption ?? string.Empty);
            query.AddParameter("w" + row, weight);
            var select = new StringBuilder("SELECT CAST(@c" + row + " AS NVARCHAR(100))");
            for (int period = 1; period <= 4; period++)
            {
                string countSql = "(" + string.Format(count, period) + ")";
                string receiptsSql = "(SELECT COUNT(*)" + string.Format(Receipts, period) + ")";
                select.Append(", CAST(").Append(countSql).Append(" AS DECIMAL(19,6))")
                      .Append(", CAST(CASE WHEN ").Append(receiptsSql).Append(" = 0 THEN 0 ELSE ")
                      .Append("CAST(@w" + row + " AS DECIMAL(19,6)) * ").Append(countSql).Append(" / ").Append(receiptsSql).Append(" END AS DECIMAL(19,6))");
            }
            return select.Append(" FROM DUMMY").ToString();
        }

        private static void AddPeriod(QueryManager query, int period, DateTime from, DateTime to)
        {
            query.AddParameter("from" + period, from);
            query.AddParameter("to" + period, to);
        }
    }
}
