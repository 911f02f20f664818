/*
 * Keeps one forecast in memory in Data and moves it between three places. It loads from the
 * database through the header, row and quantity queries. It renders to the form's "Rows" data
 * table and "RowsMtx" matrix as generated XML, and reads back by parsing that table's own XML. It
 * writes to the forecast UDO's child lines on save. Values typed in the grid reach Data only after
 * FlushToDataSource and ExtractData, which the grid-changing methods run before altering anything.
 * GetRangeData builds each date bucket from View, StartDate and EndDate, and each bucket becomes a
 * "D" plus yyyyMMdd column.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Definitions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CylaLia.ProcessForce.Tools.MRP.Forecast
{
    using ForecastEntity = Data.MRP.Forecast;

    /// <summary>
    /// One instance works for one connection token, and every method shares the same Data, which
    /// Initialize replaces and ExtractData refills from the grid.
    /// </summary>
    internal class ForecastDataManager
    {
        #region Properties

        /// <summary>
        /// The working forecast that every load, render, edit and save goes through. Its Rows list
        /// holds the grid lines in display order, so list index i is matrix row i + 1 once the
        /// table has been regenerated.
        /// </summary>
        private Data.MRP.Forecast Data { get; set; }
        /// <summary>
        /// Connection token passed to QueryManager.Execute and ConnectionHolder.GetCompany, so
        /// every query runs against the company this manager was created for.
        /// </summary>
        private string Token = "";

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Starts with an empty forecast, so rendering or saving before Initialize still has a Data
        /// object to work on.
        /// </summary>
        public ForecastDataManager(string token)
        {
            this.Token = token;
            Data = new Data.MRP.Forecast();
        }

        #endregion Constructors

        #region Initialize

        /// <summary>
        /// Loads a stored forecast by id. The order matters: rows need View, StartDate and EndDate
        /// from the header to build their date buckets, and quantities can only be placed into
        /// buckets the rows already have.
        /// </summary>
        public void Initialize(string id)
        {
            // A fresh object keeps rows from a previously loaded forecast from mixing into this
            // one.
            this.Data = new Data.MRP.Forecast();

            this.RetrieveHeaderData(id);
            this.RetrieveRowsData(id);
            this.RetrieveQuantityData(id);
        }

        /// <summary>
        /// Starts a new, unsaved forecast from the header fields held by the UDO. No Id is set and
        /// no database query runs.
        /// </summary>
        public void Initialize(IForecast udo)
        {
            this.Data = new Data.MRP.Forecast();

            this.Data.Code = udo.U_ForecastCode;
            this.Data.Name = udo.U_ForecastName;
            this.Data.StartDate = udo.U_StartDate;
            this.Data.EndDate = udo.U_EndDate;
            this.Data.View = udo.U_View;

            // One empty row gives the grid a line to type the first item into; GetDataTableXml
            // renders it with blank item cells.
            this.Data.Rows.Add(new Data.MRP.Row());
        }

        /// <summary>
        /// Copies only the header fields. The column list is recomputed from them on the next
        /// render, but each row's Quantites keeps its old date keys until the rows are rebuilt.
        /// </summary>
        internal void UpdateRangeAndView(IForecast udo)
        {
            this.Data.View = udo.U_View;
            this.Data.StartDate = udo.U_StartDate;
            this.Data.EndDate = udo.U_EndDate;
        }

        /// <summary>
        /// Adds up every bucket of one row's quantities, and an empty dictionary gives 0. Example:
        /// buckets holding 10, 0 and 2.5 sum to 12.5.
        /// </summary>
        internal double GetSum(Dictionary<DateTime, double> entry)
        {
            double result = 0;

            foreach (double q in entry.Values)
            {
                result += q;
            }

            return result;
        }

        /// <summary>
        /// Rewrites the UDO's child lines from Data, with one line per non-zero bucket. Example: a
        /// row with 5 in one week and 0 in the next produces a single line dated that week with
        /// quantity 5.
        /// </summary>
        internal void SaveData(IForecast udo)
        {
            // Deleting from the last position down keeps the positions still to be deleted valid,
            // so the UDO starts empty and no earlier lines survive a save.
            for (int i = udo.Rows.Count - 1; i >= 0; i--)
            {
                udo.Rows.DelRowAtPos(i);
            }

            foreach (Data.MRP.Row row in this.Data.Rows)
            {
                // A row whose quantities are all zero is still saved as one zero-quantity line at
                // the start date, so the item stays on the forecast. This requires item, revision
                // and warehouse, so blank rows are skipped.
                if (row.Quantites.Values.All(v => v == 0))
                {
                    // BranchCode is not among the required fields and is copied even when empty.
                    if (!string.IsNullOrEmpty(row.ItemCode) && !string.IsNullOrEmpty(row.RevisionCode) && !string.IsNullOrEmpty(row.WarehouseCode))
                    {
                        // Each line is written at position Count - 1 and Add is called afterwards,
                        // so the next row's values go to the position after it.
                        udo.Rows.SetCurrentLine(udo.Rows.Count - 1);

                        udo.Rows.U_ItemCode = row.ItemCode;
                        udo.Rows.U_RevCode = row.RevisionCode;
                        udo.Rows.U_BranchCode = row.BranchCode;
                        udo.Rows.U_WhsCode = row.WarehouseCode;
                        // With no dated quantity to carry, the line is stamped with the forecast's
                        // StartDate.
                        udo.Rows.U_Date = this.Data.StartDate;
                        udo.Rows.U_Quantity = 0;

                        udo.Rows.Add();
                    }
                }
                else
                {
                    // Zero buckets are skipped, so a partly filled row saves only its non-zero
                    // dates, each with the bucket's own date.
                    foreach (KeyValuePair<DateTime, double> q in row.Quantites)
                    {
                        if (q.Value != 0)
                        {
                            udo.Rows.SetCurrentLine(udo.Rows.Count - 1);

                            udo.Rows.U_ItemCode = row.ItemCode;
                            udo.Rows.U_RevCode = row.RevisionCode;
                            udo.Rows.U_BranchCode = row.BranchCode;
                            udo.Rows.U_WhsCode = row.WarehouseCode;
                            udo.Rows.U_Date = q.Key;
                            udo.Rows.U_Quantity = q.Value;

                            udo.Rows.Add();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the header for id into Data. It returns false without touching Data when the query
        /// finds no record, and reads only the first record otherwise.
        /// </summary>
        private bool RetrieveHeaderData(string id)
        {
            QueryManager qm = new QueryManager();
            qm.CommandText = Queries.GetHeaderData;
            qm.AddParameter("Id", id);
            using (CTRecordset rst = qm.Execute(this.Token))
            {
                if (rst.RecordCount == 0)
                {
                    return false;
                }

                this.Data.Id = id;
                this.Data.Code = rst.Fields.Item("ForecastCode").Value;
                this.Data.Name = rst.Fields.Item("ForecastName").Value;
                this.Data.StartDate = rst.Fields.Item("StartDate").Value;
                this.Data.EndDate = rst.Fields.Item("EndDate").Value;
                // The View field goes through ForecastEntity.Convert to become the ViewType that
                // GetRangeData and GetMatrixXml switch on.
                this.Data.View = ForecastEntity.Convert(rst.Fields.Item("View").Value);

                return true;
            }
        }

        /// <summary>
        /// Retrieves row data
        /// </summary>
        private void RetrieveRowsData(string id)
        {
            // Builds one Data row per record of the row query, each with a zero-filled bucket for
            // every date in the header's range, then appends a blank row for new entries. It
            // relies on RetrieveHeaderData having set View, StartDate and EndDate first.
            Data.MRP.Row row;

            QueryManager qm = new QueryManager();
            qm.CommandText = Queries.GetRowData;
            qm.AddParameter("Id", id);
            using (CTRecordset rst = qm.Execute(this.Token))
            {
                int count = rst.RecordCount;

                // Returning here skips the trailing blank row, so a forecast with no stored rows
                // ends with none. GetDataTableXml then renders a single line holding only RowNo 1.
                if (count == 0)
                {
                    return;
                }

                for (int i = 0; i < count; i++)
                {
                    row = new Data.MRP.Row();
                    row.ItemCode = rst.Fields.Item("ItemCode").Value;
                    row.ItemName = rst.Fields.Item("ItemName").Value;
                    // ItemGroup goes through ToString, unlike the other fields, so a non-string
                    // value from this column still fits the string property.
                    row.ItemGroup = rst.Fields.Item("ItemGroup").Value.ToString();
                    row.RevisionCode = rst.Fields.Item("RevisionCode").Value;
                    row.RevisionName = rst.Fields.Item("RevisionName").Value;
                    row.BranchCode = rst.Fields.Item("BranchCode").Value;
                    row.WarehouseCode = rst.Fields.Item("WarehouseCode").Value;
                    row.SalesUnitOfMeasure = rst.Fields.Item("SalesUoM").Value;

                    // Every row gets its own dictionary from GetRangeData, so writing one row's
                    // quantity never changes another row's.
                    row.Quantites = this.GetRangeData(this.Data.View, this.Data.StartDate, this.Data.EndDate);

                    this.Data.Rows.Add(row);
                    // MoveNext advances to the next record; the loop runs RecordCount times and
                    // reads the current record on each pass.
                    rst.MoveNext();
                }

                this.Data.Rows.Add(new Data.MRP.Row());
            }
        }

        /// <summary>
        /// Returns a zero-filled dictionary keyed by each bucket start from start through end
        /// inclusive. Buckets are 7 days apart for Week, 1 day for Day and one month for any other
        /// view. Example: a 20-day range in Week view gives the keys start, start + 7 and start +
        /// 14, since start + 21 is past end; a start after end gives an empty result.
        /// </summary>
        private Dictionary<DateTime, double> GetRangeData(ViewType view, DateTime start, DateTime end)
        {
            Dictionary<DateTime, double> result = new Dictionary<DateTime, double>(1);

            // Each step adds to the previous key. AddMonths keeps the day of the month where it
            // can and otherwise uses the month's last day, so a monthly range starting on the 31st
            // moves to the 28th or 29th after February and stays on that day afterwards.
            for (DateTime d = start; d <= end; d = (view == ViewType.Week ? d.AddDays(7) : (view == ViewType.Day ? d.AddDays(1) : d.AddMonths(1))))
            {
                result.Add(d, 0);
            }

            return result;
        }

        /// <summary>
        /// Retrieves quantity data
        /// </summary>
        private void RetrieveQuantityData(string id)
        {
            // Places stored quantities into the buckets built by RetrieveRowsData. Each record
            // goes to the first row with the same item, revision, branch and warehouse. Records
            // with no such row, or whose date is not one of that row's bucket keys, are dropped.
            QueryManager qm = new QueryManager();
            qm.CommandText = Queries.GetRowQuantityData;
            qm.AddParameter("Id", id);
            using (CTRecordset rst = qm.Execute(this.Token))
            {
                int count = rst.RecordCount;

                if (count == 0)
                {
                    return;
                }

                for (int i = 0; i < count; i++)
                {
                    Data.MRP.Row row = new Data.MRP.Row();

                    string itemCode = rst.Fields.Item("ItemCode").Value;
                    string revisionCode = rst.Fields.Item("RevisionCode").Value;
                    string branchCode = rst.Fields.Item("BranchCode").Value;
                    string warehouseCode = rst.Fields.Item("WarehouseCode").Value;

                    DateTime date = rst.Fields.Item("Date").Value;
                    // Converting with the invariant culture keeps a textual value's decimal point
                    // independent of regional settings.
                    double quantity = Convert.ToDouble(rst.Fields.Item("Quantity").Value, CultureInfo.InvariantCulture);

                    // Matching is plain string equality on all four codes, so a record differing
                    // from the row in any code, even only by letter case, finds no row.
                    IEnumerable<Data.MRP.Row> matchedRows = this.Data.Rows.Where(x => x.ItemCode == itemCode && x.RevisionCode == revisionCode && x.BranchCode == branchCode && x.WarehouseCode == warehouseCode);
                    if (matchedRows != null && matchedRows.Count() > 0)
                    {
                        Data.MRP.Row matchedRow = matchedRows.First();

                        // The date must equal a bucket key exactly, time of day included. Example:
                        // in Week view, a record dated three days after a bucket start is not
                        // added.
                        if (matchedRow.Quantites.ContainsKey(date))
                        {
                            matchedRow.Quantites[date] = quantity;
                        }
                    }

                    rst.MoveNext();
                }
            }
        }

        #endregion Initialize

        #region ToXML

        /// <summary>
        /// Builds the XML loaded into the "Rows" data table. It writes one column per bucket date
        /// of the current range, then one Row per Data row with RowNo counting from 1 and the fixed
        /// text cells. With includeQuantities, each row also gets a "D" + yyyyMMdd cell for every
        /// key of its own Quantites, which need not match the range columns.
        /// </summary>
        internal string GetDataTableXml(bool includeQuantities = true)
        {
            Dictionary<DateTime, double> view = this.GetRangeData(this.Data.View, this.Data.StartDate, this.Data.EndDate);

            StringBuilder columns = new StringBuilder();
            foreach (DateTime key in view.Keys)
            {
                // Columns and quantity cells both derive from yyyyMMdd of the same date, so a
                // bucket's column and its cells refer to the same day.
                columns.AppendLine(string.Format(Structures.DataTableColumn, key.ToString("yyyyMMdd")));
            }

            StringBuilder rows = new StringBuilder();
            int i = 1;
            foreach (Data.MRP.Row row in this.Data.Rows)
            {
                rows.AppendLine("<Row>");
                // RowNo is the 1-based position in Data.Rows, which matches the matrix row number
                // once the table is loaded.
                rows.AppendLine(string.Format(Structures.DataTableCell, "RowNo", i));
                // SecurityElement.Escape replaces XML special characters such as & and <, so text
                // typed into an item field cannot break the generated XML.
                rows.AppendLine(string.Format(Structures.DataTableCell, "ItemCode", System.Security.SecurityElement.Escape(row.ItemCode)));
                rows.AppendLine(string.Format(Structures.DataTableCell, "ItemName", System.Security.SecurityElement.Escape(row.ItemName)));
                rows.AppendLine(string.Format(Structures.DataTableCell, "ItemGroup", System.Security.SecurityElement.Escape(row.ItemGroup)));
                rows.AppendLine(string.Format(Structures.DataTableCell, "RevCode", System.Security.SecurityElement.Escape(row.RevisionCode)));
                rows.AppendLine(string.Format(Structures.DataTableCell, "RevName", System.Security.SecurityElement.Escape(row.RevisionName)));
                rows.AppendLine(string.Format(Structures.DataTableCell, "BranchCode", System.Security.SecurityElement.Escape(row.BranchCode)));
                rows.AppendLine(string.Format(Structures.DataTableCell, "WhsCode", System.Security.SecurityElement.Escape(row.WarehouseCode)));
                rows.AppendLine(string.Format(Structures.DataTableCell, "SalesUoM", System.Security.SecurityElement.Escape(row.SalesUnitOfMeasure)));
                if (includeQuantities)
                {
                    foreach (DateTime key in row.Quantites.Keys)
                    {
                        // Quantities are written with the invariant culture, matching the
                        // invariant-culture parse in ExtractData and RetrieveQuantityData.
                        rows.AppendLine(string.Format(Structures.DataTableCell, string.Format("D{0}", key.ToString("yyyyMMdd")), Convert.ToString(row.Quantites[key], CultureInfo.InvariantCulture)));
                    }
                }

                rows.AppendLine("</Row>");

                i++;
            }

            // With no rows at all, one row carrying only RowNo 1 keeps the table from being empty.
            if (this.Data.Rows.Count == 0)
            {
                rows.AppendLine("<Row>");
                rows.AppendLine(string.Format(Structures.DataTableCell, "RowNo", 1));
                rows.AppendLine("</Row>");
            }

            string result = string.Format(Structures.DataTable, columns.ToString(), rows.ToString());

            return result;
        }

        #endregion ToXML

        #region Logic

        /// <summary>
        /// Returns the 1-based position of the first row that has an item but no revision, or -1
        /// when there is none. Rows without an item, such as the trailing blank row, are not
        /// checked. Example: rows A with revision, B without, then blank give 2.
        /// </summary>
        internal int CheckRevisions()
        {
            int i = 1;

            foreach (Data.MRP.Row row in this.Data.Rows)
            {
                if (!string.IsNullOrEmpty(row.ItemCode) && string.IsNullOrEmpty(row.RevisionCode))
                {
                    return i;
                }

                i++;
            }

            return -1;
        }

        /// <summary>
        /// Same scan as CheckRevisions, applied to the warehouse code: the first row with an item
        /// and no warehouse gives its 1-based position, otherwise -1.
        /// </summary>
        internal int CheckWarehouses()
        {
            int i = 1;

            foreach (Data.MRP.Row row in this.Data.Rows)
            {
                if (!string.IsNullOrEmpty(row.ItemCode) && string.IsNullOrEmpty(row.WarehouseCode))
                {
                    return i;
                }

                i++;
            }

            return -1;
        }

        /// <summary>
        /// Maps the client's UI language to the two-letter code GetMatrixXml uses to name months.
        /// Regional variants share one code; for example, all four Spanish variants give "ES".
        /// </summary>
        internal string GetLanguageCode()
        {
            switch (ConnectionHolder.Application.Language)
            {
                case BoLanguages.ln_Chinese:
                case BoLanguages.ln_TrdtnlChinese_Hk:
                    return "ZH";

                case BoLanguages.ln_Czech_Cz:
                    return "CS";

                case BoLanguages.ln_Danish:
                    return "DA";

                case BoLanguages.ln_Dutch:
                    return "NL";

                case BoLanguages.ln_English:
                case BoLanguages.ln_English_Sg:
                case BoLanguages.ln_English_Gb:
                case BoLanguages.ln_English_Cy:
                    return "EN";

                case BoLanguages.ln_Finnish:
                    return "FI";

                case BoLanguages.ln_French:
                    return "FR";

                case BoLanguages.ln_German:
                    return "DE";

                case BoLanguages.ln_Greek:
                    return "EL";

                case BoLanguages.ln_Hebrew:
                    return "HE";

                case BoLanguages.ln_Hungarian:
                    return "HU";

                case BoLanguages.ln_Italian:
                    return "IT";

                case BoLanguages.ln_Japanese_Jp:
                    return "JA";

                case BoLanguages.ln_Korean_Kr:
                    return "KO";

                case BoLanguages.ln_Norwegian:
                    return "NB";

                case BoLanguages.ln_Polish:
                    return "PL";

                case BoLanguages.ln_Portuguese:
                case BoLanguages.ln_Portuguese_Br:
                    return "PT";

                case BoLanguages.ln_Russian:
                    return "RU";

                case BoLanguages.ln_Serbian:
                    return "SR";

                case BoLanguages.ln_Slovak_Sk:
                    return "SK";

                case BoLanguages.ln_Spanish_Ar:
                case BoLanguages.ln_Spanish_Pa:
                case BoLanguages.ln_Spanish:
                case BoLanguages.ln_Spanish_La:
                    return "ES";

                case BoLanguages.ln_Swedish:
                    return "SV";

                case BoLanguages.ln_Turkish_Tr:
                    return "TR";

                case BoLanguages.ln_Ukrainian:
                    return "UK";

                default:
                    // Unlisted UI languages fall back to "EN" (English). This code is passed to
                    // CultureInfo.GetCultureInfo for the column titles.
                    return "EN";
            }
        }

        /// <summary>
        /// Builds the batch-action XML that adds the matrix columns for formId. Each bucket gets
        /// the column id "D" + yyyyMMdd, matching the data-table cells. Titles show day and month
        /// for Day, the full month name for Month, and the ISO week number for Week.
        /// </summary>
        internal string GetMatrixXml(string formId)
        {
            Dictionary<DateTime, double> view = this.GetRangeData(this.Data.View, this.Data.StartDate, this.Data.EndDate);
            string format = "";

            switch (this.Data.View)
            {
                case ViewType.Day:
                    format = "dd-MM";
                    break;

                case ViewType.Week:
                    format = "dd-MM";
                    break;

                case ViewType.Month:
                    format = "MMMM";
                    break;
            }

            string languageCode = this.GetLanguageCode();

            StringBuilder columns = new StringBuilder();
            foreach (DateTime key in view.Keys)
            {
                columns.AppendLine(string.Format(Structures.MatrixColumn, string.Format("D{0}", key.ToString("yyyyMMdd")), this.Data.View != ViewType.Week ? key.ToString(format, CultureInfo.GetCultureInfo(languageCode)) : this.GetIso8601WeekOfYear(key).ToString()));
            }

            // The three optional columns start hidden and are shown only where the column settings
            // say so.
            Dictionary<string, string> columnVisibleState = this.GetColumnVisibleState();

            // The three visibility flags fill fixed positions in Structures.Matrix after formId
            // and the column list, in the order ItemGroup, SalesUoM, BranchCode.
            string result = string.Format(Structures.Matrix, formId, columns.ToString(), columnVisibleState["ItemGroup"], columnVisibleState["SalesUoM"], columnVisibleState["BranchCode"]);

            return result;
        }

        /// <summary>
        /// Reads which optional columns to show. All three start as "0"; a settings record turns
        /// its column on unless its Visible value is empty or "N". Records for other column ids are
        /// ignored, and with no records all three stay hidden.
        /// </summary>
        private Dictionary<string, string> GetColumnVisibleState()
        {
            Dictionary<string, string> result = new Dictionary<string, string>(1);
            result.Add("ItemGroup", "0");
            result.Add("SalesUoM", "0");
            result.Add("BranchCode", "0");

            // Every COM object taken here is released in the finally blocks, fields before the
            // recordset, including on the early return when the query has no records.
            SAPbobsCOM.Recordset rs = ConnectionHolder.GetCompany(this.Token).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset;

            try
            {
                rs.DoQuery(Queries.GetColumnSettings);

                int count = rs.RecordCount;

                if (count == 0)
                {
                    return result;
                }

                SAPbobsCOM.Fields fields = rs.Fields;
                // The same Field objects are read after every MoveNext, so each pass sees the
                // current record's values without calling Item again.
                SAPbobsCOM.Field columnId = fields.Item("ColumnId");
                SAPbobsCOM.Field visible = fields.Item("Visible");

                try
                {
                    for (int i = 0; i < count; i++)
                    {
                        string column = columnId.Value.ToString();

                        string value = visible.Value.ToString();

                        if (result.ContainsKey(column))
                        {
                            result[column] = (string.IsNullOrEmpty(value) || value == "N") ? "0" : "1";
                        }
                        rs.MoveNext();
                    }

                    return result;
                }
                finally
                {
                    Memory.ReleaseComObject(visible);
                    Memory.ReleaseComObject(columnId);
                    Memory.ReleaseComObject(fields);
                }
            }
            finally
            {
                Memory.ReleaseComObject(rs);
            }
        }

        /// <summary>
        /// Turns a column id back into a date, taking characters 1–4 as the year, 5–6 as the month
        /// and 7–8 as the day. Ids that are empty, shorter than 9 characters or not starting with
        /// "D20" give DateTime.MinValue, which ExtractData treats as no date.
        /// </summary>
        private DateTime ExtractDate(string columnId)
        {
            if (string.IsNullOrEmpty(columnId) || !columnId.StartsWith("D20") || columnId.Length < 9)
            {
                return DateTime.MinValue;
            }

            string year = columnId.Substring(1, 4);
            string month = columnId.Substring(5, 2);
            string day = columnId.Substring(7, 2);

            return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
        }

        /// <summary>
        /// Rebuilds Data.Rows from the data table's XML by string splitting instead of an XML
        /// parser. Each Row becomes a list of alternating column id and value tokens that fills a
        /// new Data row. RowNo, the text columns and "D20…" quantity cells are recognised, and
        /// pairs for other columns are passed over. Once a Rows section is found, every existing
        /// row is replaced.
        /// </summary>
        private void ExtractData(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }

            // Pipes are stripped because "|" is used below as the split marker. A pipe inside a
            // cell value would otherwise break the row and cell parsing. The client writes a row's
            // cells inside Cells; that wrapper is dropped so the last value of a row stays clean.
            xml = xml.Replace("\n", "").Replace("\t", "").Replace("\r", "").Replace("|", "").Replace("<Cells>", "").Replace("</Cells>", "");

            string rootTagStart = "<Rows>";
            string rootTagEnd = "</Rows>";

            // A missing closing tag gives end = -1 and an empty section gives end = start; both
            // return here and leave Data as it was.
            int start = xml.IndexOf(rootTagStart) + rootTagStart.Length;
            int end = xml.IndexOf(rootTagEnd);

            if (end <= start)
            {
                return;
            }

            if (end - start == 0)
            {
                return;
            }

            string data = xml.Substring(start, end - start);

            if (string.IsNullOrEmpty(data))
            {
                return;
            }

            // Every "</Row>" becomes a pipe, so the split yields one string per row plus an empty
            // piece after the last, which the IsNullOrEmpty check skips.
            string[] rows = data.Replace("</Row>", "|").Split('|');

            if (rows.Length == 0)
            {
                return;
            }

            Data.MRP.Row row;
            this.Data.Rows.Clear();

            foreach (string rawRow in rows)
            {
                if (!string.IsNullOrEmpty(rawRow))
                {
                    row = new Data.MRP.Row();

                    // Example:
                    // "<Row><Cell><ColumnUid>ItemCode</ColumnUid><Value>A1</Value></Cell>" becomes
                    // "|ItemCode|A1", which splits into "", "ItemCode" and "A1". The leading empty
                    // token is ignored because no column id is pending.
                    string[] rawCells = rawRow.Replace("<Row>", "").Replace("<Cell><ColumnUid>", "|").Replace("</ColumnUid><Value>", "|").Replace("</Value></Cell>", "").Split('|');

                    string columnId = "";
                    foreach (string cell in rawCells)
                    {
                        // A token counts as a column id by its text, and only when no column id is
                        // still waiting for its value.
                        if (string.IsNullOrEmpty(columnId) && (cell == "RowNo" || cell == "ItemCode" || cell == "ItemName" || cell == "ItemGroup" ||
                            cell == "RevCode" || cell == "RevName" || cell == "BranchCode" || cell == "WhsCode" || cell == "SalesUoM" || cell.StartsWith("D20")))
                        {
                            columnId = cell;
                        }
                        else
                        {
                            // An empty value still counts: it is assigned and clears columnId, so
                            // the token after it is read as a column id again.
                            if (!string.IsNullOrEmpty(columnId))
                            {
                                if (columnId.StartsWith("D20"))
                                {
                                    DateTime date = ExtractDate(columnId);
                                    // The value must parse as an invariant-culture number. A zero,
                                    // or a column id that ExtractDate rejects, adds nothing, so
                                    // the row keeps only its non-zero buckets.
                                    double quantity = Convert.ToDouble(cell, CultureInfo.InvariantCulture);

                                    if (date != DateTime.MinValue && quantity != 0)
                                    {
                                        if (row.Quantites.ContainsKey(date))
                                        {
                                            row.Quantites[date] = quantity;
                                        }
                                        else
                                        {
                                            row.Quantites.Add(date, quantity);
                                        }
                                    }
                                }
                                else
                                {
                                    switch (columnId)
                                    {
                                        case "RowNo":
                                            row.RowNo = cell;
                                            break;

                                        case "ItemCode":
                                            row.ItemCode = cell;
                                            break;

                                        case "ItemName":
                                            row.ItemName = cell;
                                            break;

                                        case "ItemGroup":
                                            row.ItemGroup = cell;
                                            break;

                                        case "RevCode":
                                            row.RevisionCode = cell;
                                            break;

                                        case "RevName":
                                            row.RevisionName = cell;
                                            break;

                                        case "BranchCode":
                                            row.BranchCode = cell;
                                            break;

                                        case "WhsCode":
                                            row.WarehouseCode = cell;
                                            break;

                                        case "SalesUoM":
                                            row.SalesUnitOfMeasure = cell;
                                            break;
                                    }
                                }

                                // Clearing the id after each value keeps the pairing, so every id
                                // takes exactly one following token as its value.
                                columnId = "";
                            }
                        }
                    }

                    this.Data.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Returns the selected matrix rows as 0-based indexes into Data.Rows, in row order.
        /// GetNextSelectedRow gives 1-based row numbers and -1 when no further row is selected.
        /// Example: rows 2 and 4 selected give 1 and 3.
        /// </summary>
        private List<int> GetSelectedRows(Matrix matrix)
        {
            List<int> result = new List<int>(1);

            for (int i = matrix.GetNextSelectedRow(0, BoOrderType.ot_RowOrder); i != -1; i = matrix.GetNextSelectedRow(i, BoOrderType.ot_RowOrder))
            {
                result.Add(i);
            }

            for (int i = 0, count = result.Count; i < count; i++)
            {
                result[i] = result[i] - 1;
            }

            return result;
        }

        /// <summary>
        /// Scales every bucket of each selected row that has an item, then rebuilds the table and
        /// selects the same rows again. The grid is flushed and re-read first so values typed since
        /// the last load are kept. The form must have the "Rows" data table and the "RowsMtx"
        /// matrix.
        /// </summary>
        internal void IncreaseRowValues(Form form, double value)
        {
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable rows = dataTables.Item("Rows");

            Items items = form.Items;
            Item item = items.Item("RowsMtx");
            Matrix matrix = item.Specific as Matrix;

            try
            {
                List<int> selectedRows = this.GetSelectedRows(matrix);

                // With nothing selected, returns before touching the grid or Data.
                if (selectedRows.Count == 0)
                {
                    return;
                }

                string xml = "";

                matrix.FlushToDataSource();

                this.ExtractData(rows.GetAsXML());

                // The table is cleared here and refilled from GetDataTableXml after scaling, so
                // the grid shows Data's rows with their recomputed quantities.
                rows.Clear();

                foreach (int row in selectedRows)
                {
                    // Indexes not present in Data.Rows are skipped, as are rows without an item
                    // code.
                    if (row < this.Data.Rows.Count)
                    {
                        if (!string.IsNullOrEmpty(this.Data.Rows[row].ItemCode))
                        {
                            for (int i = 0, count = this.Data.Rows[row].Quantites.Count; i < count; i++)
                            {
                                DateTime date = this.Data.Rows[row].Quantites.ElementAt(i).Key;
                                double quantity = this.Data.Rows[row].Quantites.ElementAt(i).Value;

                                // The factor (100 + value) / (100 + value - 5) takes value as a
                                // running percentage reached by a step of 5. Example: value 5
                                // turns 100 into 100 / 100 × 105 = 105; value 10 then turns that
                                // 105 into 105 / 105 × 110 = 110.
                                quantity = (quantity / (100 + value - 5)) * (100 + value);

                                this.Data.Rows[row].Quantites[date] = quantity;
                            }
                        }
                    }
                }

                xml = this.GetDataTableXml(true);
                rows.LoadFromXML(xml);

                matrix.LoadFromDataSourceEx(true);

                foreach (int row in selectedRows)
                {
                    // SelectRow takes 1-based row numbers, so each 0-based index is shifted back
                    // by one.
                    matrix.SelectRow(row + 1, true, true);
                }
            }
            finally
            {
                // COM wrappers are released in reverse order of acquisition, also when the body
                // returns early or throws.
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Mirror of IncreaseRowValues with the opposite factor: the same flush, parse, scale,
        /// rebuild and reselect steps, with the same selection and item-code rules.
        /// </summary>
        internal void DecreaseRowValues(Form form, double value)
        {
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable rows = dataTables.Item("Rows");

            Items items = form.Items;
            Item item = items.Item("RowsMtx");
            Matrix matrix = item.Specific as Matrix;

            try
            {
                List<int> selectedRows = this.GetSelectedRows(matrix);

                if (selectedRows.Count == 0)
                {
                    return;
                }

                string xml = "";

                matrix.FlushToDataSource();

                this.ExtractData(rows.GetAsXML());

                rows.Clear();

                foreach (int row in selectedRows)
                {
                    if (row < this.Data.Rows.Count)
                    {
                        if (!string.IsNullOrEmpty(this.Data.Rows[row].ItemCode))
                        {
                            for (int i = 0, count = this.Data.Rows[row].Quantites.Count; i < count; i++)
                            {
                                DateTime date = this.Data.Rows[row].Quantites.ElementAt(i).Key;
                                double quantity = this.Data.Rows[row].Quantites.ElementAt(i).Value;

                                // The factor is (100 + value) / (100 + value + 5). Example: value
                                // -5 turns 100 into 100 / 100 × 95 = 95; value -10 then turns that
                                // 95 into 95 / 95 × 90 = 90.
                                quantity = (quantity / (100 + value + 5)) * (100 + value);

                                this.Data.Rows[row].Quantites[date] = quantity;
                            }
                        }
                    }
                }

                xml = this.GetDataTableXml(true);
                rows.LoadFromXML(xml);

                matrix.LoadFromDataSourceEx(true);

                foreach (int row in selectedRows)
                {
                    matrix.SelectRow(row + 1, true, true);
                }
            }
            finally
            {
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Copies the grid contents of sourceForm into destinationForm and rebuilds the
        /// destination's columns from this manager's header. The source table's XML is loaded into
        /// the destination, shown, flushed back and parsed into Data, so Data ends up holding the
        /// source rows. The destination table is then emptied, its columns removed, and table and
        /// matrix regenerated from Data with quantities.
        /// </summary>
        internal void Duplicate(Form sourceForm, Form destinationForm)
        {
            DataSource sourceDataSources = sourceForm.DataSources;
            DataTables sourceDataTables = sourceDataSources.DataTables;
            DataTable sourceRows = sourceDataTables.Item("Rows");

            DataSource destinationDataSources = destinationForm.DataSources;
            DataTables destinationDataTables = destinationDataSources.DataTables;
            DataTable destinationRows = destinationDataTables.Item("Rows");

            Items destinationItems = destinationForm.Items;
            Item destinationItem = destinationItems.Item("RowsMtx");
            Matrix destinationMatrix = destinationItem.Specific as Matrix;
            Columns destinationColumns = destinationMatrix.Columns;

            try
            {
                string sourceXml = sourceRows.GetAsXML();
                destinationRows.LoadFromXML(sourceXml);
                destinationMatrix.LoadFromDataSourceEx(true);

                destinationMatrix.FlushToDataSource();

                this.ExtractData(destinationRows.GetAsXML());

                destinationRows.Clear();

                destinationMatrix.LoadFromDataSourceEx(true);

                // Columns are removed from the last index down so the remaining indexes stay
                // valid; the new set comes from GetMatrixXml through LoadBatchActions.
                for (int i = destinationColumns.Count - 1; i >= 0; i--)
                {
                    destinationColumns.Remove(i);
                }

                // The table gets its new XML before the matrix is re-read, so the final
                // LoadFromDataSourceEx shows the regenerated rows under the new columns.
                string destinationXml = this.GetDataTableXml();
                destinationRows.LoadFromXML(destinationXml);

                string destinationMatrixXml = this.GetMatrixXml(destinationForm.UniqueID);

                ConnectionHolder.Application.LoadBatchActions(ref destinationMatrixXml);

                destinationMatrix.LoadFromDataSourceEx(true);
            }
            finally
            {
                Memory.ReleaseComObject(destinationColumns);
                Memory.ReleaseComObject(destinationMatrix);
                Memory.ReleaseComObject(destinationItem);
                Memory.ReleaseComObject(destinationItems);
                Memory.ReleaseComObject(destinationRows);
                Memory.ReleaseComObject(destinationDataTables);
                Memory.ReleaseComObject(destinationDataSources);
                Memory.ReleaseComObject(sourceRows);
                Memory.ReleaseComObject(sourceDataTables);
                Memory.ReleaseComObject(sourceDataSources);
            }
        }

        /// <summary>
        /// Merges generated forecast rows into the grid. After reading the current grid into Data
        /// and dropping a trailing blank row, each generated row is keyed by item, revision and
        /// warehouse; branch is not part of the key. If no key already exists, all generated rows
        /// are appended. Otherwise the user chooses between replacing the existing rows and keeping
        /// them.
        /// </summary>
        internal void LoadGeneratedForecastData(string udoCode, Form form, List<CylaLia.ProcessForce.UI.Events.Custom.MRP.GenerateForecasts.ForecastRow> data)
        {
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable rows = dataTables.Item("Rows");

            Items items = form.Items;
            Item item = items.Item("RowsMtx");
            Matrix matrix = item.Specific as Matrix;
            Columns columns = matrix.Columns;

            try
            {
                string xml = "";

                matrix.FlushToDataSource();

                this.ExtractData(rows.GetAsXML());

                // Data.Rows must hold at least one row here. A last row with neither item nor
                // revision is the blank entry row and is removed so generated rows are not
                // appended after it.
                Data.MRP.Row lastRow = this.Data.Rows[this.Data.Rows.Count - 1];
                if (string.IsNullOrEmpty(lastRow.ItemCode) && string.IsNullOrEmpty(lastRow.RevisionCode))
                {
                    this.Data.Rows.RemoveAt(this.Data.Rows.Count - 1);
                }

                List<string> lookup = new List<string>(1);
                foreach (CylaLia.ProcessForce.UI.Events.Custom.MRP.GenerateForecasts.ForecastRow row in data)
                {
                    // Example: item "A", revision "01" and warehouse "W1" give the key "A_01_W1".
                    lookup.Add(string.Format("{0}_{1}_{2}", row.ItemCode, row.RevisionCode, row.WarehouseCode));
                }

                Dictionary<int, string> matchedRows = new Dictionary<int, string>(1);
                Dictionary<string, string> newRows = new Dictionary<string, string>();

                foreach (string key in lookup)
                {
                    int max = this.Data.Rows.Count;
                    bool isNew = false;

                    for (int i = 0; i < max; i++)
                    {
                        // Only the first existing row with the key is recorded. isNew is set to
                        // true when a match is found, so !isNew below marks a key with no existing
                        // row.
                        if (key == string.Format("{0}_{1}_{2}", Data.Rows[i].ItemCode, Data.Rows[i].RevisionCode, Data.Rows[i].WarehouseCode))
                        {
                            matchedRows.Add(i, key);
                            isNew = true;
                            break;
                        }
                    }

                    if (!isNew)
                    {
                        newRows.Add(key, key);
                    }
                }

                if (matchedRows.Count > 0)
                {
                    // The two-button MessageBox returns 1 for its first button, OK. That branch
                    // replaces the existing rows, while Cancel keeps them and adds only keys not
                    // yet present.
                    if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_GenerateForecastDuplicationQuestion", udoCode), 2, Translation.GetTranslatedMessage("OK"), Translation.GetTranslatedMessage("Cancel")) == 1)
                    {
                        // Removing in descending index order keeps each lower index pointing at
                        // the same row while higher ones are removed.
                        foreach (int i in matchedRows.Keys.OrderByDescending(p => p))
                        {
                            this.Data.Rows.RemoveAt(i);
                        }

                        // In the replace branch every generated row is appended, the matched ones
                        // included, so they move to the end of the list. Generated rows carry no
                        // branch code or sales unit.
                        foreach (CylaLia.ProcessForce.UI.Events.Custom.MRP.GenerateForecasts.ForecastRow newRow in data)
                        {
                            Data.MRP.Row row = new Data.MRP.Row();
                            row.ItemCode = newRow.ItemCode;
                            row.ItemName = newRow.ItemName;
                            row.ItemGroup = newRow.ItemGroup;
                            row.RevisionCode = newRow.RevisionCode;
                            row.RevisionName = newRow.RevisionName;
                            row.WarehouseCode = newRow.WarehouseCode;
                            this.Data.Rows.Add(row);
                        }
                    }
                    else
                    {
                        foreach (CylaLia.ProcessForce.UI.Events.Custom.MRP.GenerateForecasts.ForecastRow newRow in data)
                        {
                            string key = string.Format("{0}_{1}_{2}", newRow.ItemCode, newRow.RevisionCode, newRow.WarehouseCode);
                            if (newRows.ContainsKey(key))
                            {
                                Data.MRP.Row row = new Data.MRP.Row();
                                row.ItemCode = newRow.ItemCode;
                                row.ItemName = newRow.ItemName;
                                row.ItemGroup = newRow.ItemGroup;
                                row.RevisionCode = newRow.RevisionCode;
                                row.RevisionName = newRow.RevisionName;
                                row.WarehouseCode = newRow.WarehouseCode;
                                this.Data.Rows.Add(row);
                            }
                        }
                    }
                }
                else
                {
                    foreach (CylaLia.ProcessForce.UI.Events.Custom.MRP.GenerateForecasts.ForecastRow newRow in data)
                    {
                        Data.MRP.Row row = new Data.MRP.Row();
                        row.ItemCode = newRow.ItemCode;
                        row.ItemName = newRow.ItemName;
                        row.ItemGroup = newRow.ItemGroup;
                        row.RevisionCode = newRow.RevisionCode;
                        row.RevisionName = newRow.RevisionName;
                        row.WarehouseCode = newRow.WarehouseCode;
                        this.Data.Rows.Add(row);
                    }
                }

                // Same rebuild as LoadData: empty the table, refresh the matrix, remove every
                // column from the last index down, reload the table from Data with quantities, add
                // columns through GetMatrixXml, and re-read the matrix.
                rows.Clear();

                matrix.LoadFromDataSourceEx(true);

                for (int i = columns.Count - 1; i >= 0; i--)
                {
                    columns.Remove(i);
                }

                xml = this.GetDataTableXml(true);
                rows.LoadFromXML(xml);

                string matrixXml = this.GetMatrixXml(form.UniqueID);
                ConnectionHolder.Application.LoadBatchActions(ref matrixXml);

                matrix.LoadFromDataSourceEx(true);
            }
            finally
            {
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Renders Data into the form. Without reloadData the table is rebuilt from Data as loaded,
        /// quantities included. With reloadData the grid is first flushed and parsed into Data, and
        /// the table is written without quantity cells. removeMatrixColumns removes every existing
        /// matrix column before the GetMatrixXml column set is added through LoadBatchActions.
        /// </summary>
        internal void LoadData(Form form, bool reloadData = false, bool removeMatrixColumns = false)
        {
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable rows = dataTables.Item("Rows");

            Items items = form.Items;
            Item item = items.Item("RowsMtx");
            Matrix matrix = item.Specific as Matrix;
            Columns columns = matrix.Columns;

            try
            {
                string xml = "";

                if (reloadData)
                {
                    // FlushToDataSource copies values typed in the matrix into the "Rows" table so
                    // that GetAsXML returns them for ExtractData.
                    matrix.FlushToDataSource();

                    this.ExtractData(rows.GetAsXML());

                    rows.Clear();

                    matrix.LoadFromDataSourceEx(true);

                    if (removeMatrixColumns)
                    {
                        for (int i = columns.Count - 1; i >= 0; i--)
                        {
                            columns.Remove(i);
                        }
                    }

                    // Passing false leaves out every "D" quantity cell, so the rebuilt rows carry
                    // their text columns but no quantities from Data.
                    xml = this.GetDataTableXml(false);
                }
                else
                {
                    rows.Clear();

                    matrix.LoadFromDataSourceEx(true);

                    if (removeMatrixColumns)
                    {
                        for (int i = columns.Count - 1; i >= 0; i--)
                        {
                            columns.Remove(i);
                        }
                    }

                    xml = this.GetDataTableXml();
                }

                rows.LoadFromXML(xml);

                string matrixXml = this.GetMatrixXml(form.UniqueID);
                ConnectionHolder.Application.LoadBatchActions(ref matrixXml);

                matrix.LoadFromDataSourceEx(true);
            }
            finally
            {
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Returns the ISO 8601 week number. The calendar's FirstFourDayWeek rule with Monday first
        /// differs from ISO only for some Mondays to Wednesdays at a year's edge. Those days are
        /// read three days later, still within the same Monday-to-Sunday week, where both rules
        /// agree. Example: a Monday the calendar would number 53 is read from its Thursday, which
        /// falls in week 1.
        /// </summary>
        private int GetIso8601WeekOfYear(DateTime time)
        {
            DayOfWeek day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(time);
            if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
            {
                time = time.AddDays(3);
            }

            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(time, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        /// <summary>
        /// Sets the form's "Percentage" field back to 0, the starting point of the running total
        /// that IncreasePercentage and DecreasePercentage change.
        /// </summary>
        internal static void ResetPercentage(Form form)
        {
            DataSource dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource percentage = userDataSources.Item("Percentage");

            try
            {
                percentage.ValueEx = "0";
            }
            finally
            {
                Memory.ReleaseComObject(percentage);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Adds value to the "Percentage" field, counting an empty field as 0, and reads and writes
        /// the text with the invariant culture. Example: "10" with value -5 becomes "5".
        /// </summary>
        private static void ChangePercentage(Form form, double value)
        {
            DataSource dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource percentage = userDataSources.Item("Percentage");

            try
            {
                double currentPercentage = 0;

                if (string.IsNullOrEmpty(percentage.ValueEx))
                {
                    currentPercentage = 0;
                }
                else
                {
                    currentPercentage = Convert.ToDouble(percentage.ValueEx, CultureInfo.InvariantCulture);
                }

                currentPercentage += value;

                percentage.ValueEx = Convert.ToString(currentPercentage, CultureInfo.InvariantCulture);
            }
            finally
            {
                Memory.ReleaseComObject(percentage);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Reads "Percentage" as an invariant-culture number, treating an empty field as 0; the COM
        /// wrappers are released even when parsing throws.
        /// </summary>
        internal static double GetPercentage(Form form)
        {
            DataSource dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource percentage = userDataSources.Item("Percentage");

            try
            {
                double currentPercentage = 0;

                if (string.IsNullOrEmpty(percentage.ValueEx))
                {
                    currentPercentage = 0;
                }
                else
                {
                    currentPercentage = Convert.ToDouble(percentage.ValueEx, CultureInfo.InvariantCulture);
                }

                return currentPercentage;
            }
            finally
            {
                Memory.ReleaseComObject(percentage);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Adds 5 to the percentage only when at least one matrix row is selected, the same
        /// condition under which IncreaseRowValues changes anything.
        /// </summary>
        internal static void IncreasePercentage(Form form)
        {
            if (IsAtLeastOneRowSelected(form))
            {
                ChangePercentage(form, 5);
            }
        }

        /// <summary>
        /// Subtracts 5 under the same selection rule as IncreasePercentage.
        /// </summary>
        internal static void DecreasePercentage(Form form)
        {
            if (IsAtLeastOneRowSelected(form))
            {
                ChangePercentage(form, -5);
            }
        }

        /// <summary>
        /// GetNextSelectedRow from 0 returns -1 when no row is selected, so any selected row gives
        /// true.
        /// </summary>
        internal static bool IsAtLeastOneRowSelected(Form form)
        {
            Items items = form.Items;
            Item item = items.Item("RowsMtx");
            Matrix matrix = item.Specific as Matrix;

            try
            {
                if (matrix.GetNextSelectedRow(0, BoOrderType.ot_RowOrder) == -1)
                {
                    return false;
                }

                return true;
            }
            finally
            {
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        #endregion Logic
    }
}
