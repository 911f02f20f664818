/*
 * Fills grid XML with bin, quantity and line values taken from dictionaries keyed by batch or
 * serial, and sets grid row font colours by batch state. Each XML method parses the grid XML with
 * XDocument, finds cells by their ColumnUid text, overwrites the cell's Value element and returns
 * the re-serialized document. FillBinCodesAtOnce maps bin AbsEntry strings to bin codes with a
 * single OBIN query, and AddBinLocationAndQuantityAndBatchQuantity then reads that map. The two
 * colouring methods sort each visible row into a colour through ObtainColors and send all colours
 * to the grid in one CommonSetting XML update.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickOrderHelper
    {
        /// <summary>
        /// Collects the bin AbsEntry strings (Item1) from every batch's list and reads their bin
        /// codes in one query; an empty input returns an empty dictionary without any query.
        /// </summary>
        private static Dictionary<string, string> FillBinCodesAtOnce(Dictionary<string, List<Tuple<string, double, int>>> batchWithListOfAbsEntryQuantityAndBinAlloc)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // Example: {"B1": [("5", 2.0, 0), ("7", 1.0, 1)], "B2": [("5", 3.0, 2)]} gives ["5",
            // "7"], because Distinct drops the repeated "5".
            List<string> listOfBinAlloc = batchWithListOfAbsEntryQuantityAndBinAlloc.SelectMany(x => x.Value.Select(q => q.Item1).ToList()).Distinct().ToList();
            if (listOfBinAlloc.Count > 0)
            {
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "OBIN";
                queryManager.SetSimpleWhereFields("AbsEntry");
                queryManager.SetSimpleResultFields("AbsEntry", "BinCode");
                using (var ctRec = queryManager.ExecuteSimpleParameters(string.Empty, QueryManager.GenerateSqlInStatment(listOfBinAlloc)))
                {
                    // Records are read by index up to RecordCount, and MoveNext advances after
                    // each read; result.Add throws if the same AbsEntry comes back twice.
                    for (int i = 0; i < ctRec.RecordCount; i++)
                    {
                        // The key is the AbsEntry field's ToString text, so a lookup succeeds only
                        // when the caller's bin strings use the same format.
                        string key = ctRec.Fields.Item("AbsEntry").Value.ToString();
                        var value = (string)ctRec.Fields.Item("BinCode").Value;
                        result.Add(key, value);
                        ctRec.MoveNext();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// For each Row, the SysNum cell value is looked up in binAllocations, and on a match Item1
        /// goes into the BinAbs cell and Item2 into the BinCode cell. Each row needs a SysNum cell,
        /// and each matched row needs BinAbs and BinCode cells, because .Element is called directly
        /// on the FirstOrDefault result.
        /// </summary>
        private static string AddBinLocationToSelectedSerials(string xml, Dictionary<string, Tuple<int, string>> binAllocations)
        {
            XDocument document = XDocument.Parse(xml);
            List<XElement> rows = document.Descendants().Where(x => x.Name == "Row").ToList();

            if (rows.Count > 0)
            {
                for (int i = rows.Count - 1; i >= 0; i--)
                {
                    XElement row = rows[i];
                    XElement xElement = row.Element("Cells").Elements().FirstOrDefault(x => x.Element("ColumnUid").Value == "SysNum").Element("Value");
                    if (xElement != null)
                    {
                        // When the key is absent, TryGetValue leaves bin null, so that row stays
                        // as it was.
                        binAllocations.TryGetValue(xElement.Value, out Tuple<int, string> bin);
                        if (bin != null)
                        {
                            xElement = row.Element("Cells").Elements().FirstOrDefault(x => x.Element("ColumnUid").Value == "BinAbs").Element("Value");
                            xElement.Value = bin.Item1.ToString();
                            xElement = row.Element("Cells").Elements().FirstOrDefault(x => x.Element("ColumnUid").Value == "BinCode").Element("Value");
                            xElement.Value = bin.Item2.ToString();
                        }
                    }
                }
            }
            return document.ToString();
        }

        /// <summary>
        /// Expands each row whose Batch value has a non-empty list into one row per tuple (bin
        /// AbsEntry, quantity, line). Example: batch "B1" with [("5", 2.0, 0), ("7", 1.0, 1)] fills
        /// the original row with the code of bin 5, "2.000000" and "0", and inserts a copy after it
        /// with the code of bin 7, "1.000000" and "1".
        /// </summary>
        private static string AddBinLocationAndQuantityAndBatchQuantity(string xml, Dictionary<string, List<Tuple<string, double, int>>> batchWithListOfAbsEntryQuantityAndBinAlloc, Dictionary<string, string> binCodesByBinAbs)
        {
            XDocument document = XDocument.Parse(xml);
            List<XElement> rows = document.Descendants().Where(x => x.Name == "Row").ToList();
            if (rows.Count > 0)
            {
                // The rows list is built before the loop, so copies added with AddAfterSelf are
                // never visited again.
                for (int i = rows.Count - 1; i >= 0; i--)
                {
                    XElement row = rows[i];
                    XElement xElement = row.Element("Cells").Elements().FirstOrDefault(x => x.Element("ColumnUid").Value == "Batch").Element("Value");


                    if (xElement != null)
                    {
                        batchWithListOfAbsEntryQuantityAndBinAlloc.TryGetValue(xElement.Value, out List<Tuple<string, double, int>> bin);
                        // A batch with no entry or an empty list leaves its row unchanged.
                        if (bin != null && bin.Count > 0)
                        {
                            bool isFirst = true;
                            foreach (var item in bin)//we need to copy row
                            {
                                //copy row
                                if (!isFirst)
                                {
                                    // The copy is made from the row just filled and then becomes
                                    // the current row, so copies follow the original in list
                                    // order, and every cell except the three overwritten ones
                                    // keeps the original's values.
                                    XElement copyOfRow = new XElement(row);
                                    row.AddAfterSelf(copyOfRow);
                                    row = copyOfRow;
                                }

                                xElement = row.Element("Cells").Elements().FirstOrDefault(x => x.Element("ColumnUid").Value == "BinCode").Element("Value");
                                // Every bin AbsEntry in the lists must be a key in
                                // binCodesByBinAbs, or the indexer throws KeyNotFoundException.
                                xElement.Value = binCodesByBinAbs[item.Item1.ToString(CultureInfo.InvariantCulture)];
                                xElement = row.Element("Cells").Elements().FirstOrDefault(x => x.Element("ColumnUid").Value == "BatchQty").Element("Value");
                                // "F6" with the invariant culture always writes six decimals and a
                                // dot separator, so 2.5 becomes "2.500000" whatever the user's
                                // locale.
                                xElement.Value = item.Item2.ToString("F6", CultureInfo.InvariantCulture);
                                xElement = row.Element("Cells").Elements().FirstOrDefault(x => x.Element("ColumnUid").Value == "LineNum").Element("Value");
                                xElement.Value = item.Item3.ToString(CultureInfo.InvariantCulture);
                                isFirst = false;
                            }
                        }
                    }
                }
            }
            return document.ToString();
        }

        /// <summary>
        /// Single-row form with no copying: a matched batch writes Item1 into BatchQty, Item2 into
        /// BinAlloc and Item3 into LineNum. Example: "B1" mapped to (4.0, 1.5, 3) writes
        /// "4.000000", "1.500000" and "3".
        /// </summary>
        private static string AddBinAllocAndQuantityForBatch(string xml, Dictionary<string, Tuple<double, double, int>> batchWithQuantityAndBinAlloc)
        {
            XDocument document = XDocument.Parse(xml);

            foreach (XElement row in document.Descendants().Where(x => x.Name == "Row").ToList())
            {
                XElement xElement = row.Element("Cells").Elements().FirstOrDefault(x => x.Element("ColumnUid").Value == "Batch").Element("Value");
                if (xElement != null)
                {
                    batchWithQuantityAndBinAlloc.TryGetValue(xElement.Value, out Tuple<double, double, int> attributeValues);
                    if (attributeValues != null)
                    {
                        xElement = row.Element("Cells").Elements().FirstOrDefault(x => x.Element("ColumnUid").Value == "BatchQty").Element("Value");
                        xElement.Value = attributeValues.Item1.ToString("F6", CultureInfo.InvariantCulture);

                        xElement = row.Element("Cells").Elements().FirstOrDefault(x => x.Element("ColumnUid").Value == "BinAlloc").Element("Value");
                        xElement.Value = attributeValues.Item2.ToString("F6", CultureInfo.InvariantCulture);
                        xElement = row.Element("Cells").Elements().FirstOrDefault(x => x.Element("ColumnUid").Value == "LineNum").Element("Value");
                        xElement.Value = attributeValues.Item3.ToString(CultureInfo.InvariantCulture);
                    }
                }
            }
            return document.ToString();
        }

        /// <summary>
        /// Returns before touching the grid when NoColorBatches is true. Otherwise gray wins over
        /// red and red over blue, and rows with none of the three flags get no entry, so they keep
        /// their current font colour.
        /// </summary>
        private static void VisualBehaviourOnAvailbleBinBatches(Grid grd, DataTable datatable)
        {
            bool noColorBatches = NoColorBatches();
            if (noColorBatches)
            {
                return;
            }
            // These COM objects are read before the try, so the finally block releases them even
            // on the early return for an empty grid.
            var commonSetting = grd.CommonSetting;
            var rows = grd.Rows;
            var columns = grd.Columns;
            int rowsCount = rows.Count;
            int gridColumnsCount = columns.Count;
            try
            {
                if (rowsCount == 0)
                {
                    return;
                }
                // ToOle packs red in the low byte, green next and blue highest, so pure red gives
                // 255.
                int red = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(255, 0, 0));
                int blue = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(0, 19, 127));
                int gray = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(160, 160, 160));
                bool respectExpirationDate = RespectExpirationDate();
                DateTime companyDate = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate();
                // color and noColor are passed by ref to every row's ObtainColors call, so
                // whatever it stores in them carries over to the next row.
                string color = string.Empty;
                string noColor = string.Empty;

                List<Tuple<int, int>> rowColors = new List<Tuple<int, int>>();
                for (int i = 0; i < rowsCount; i++)
                {
                    // Maps the visible grid row to its data table row, which is the row
                    // ObtainColors reads.
                    int dataTableIndex = grd.GetDataTableRowIndex(i);
                    ObtainColors(datatable, dataTableIndex, respectExpirationDate, companyDate, ref color, ref noColor, out bool unavailableBatch, out bool isExpired, out bool binNotAllocatedCorrectly);
                    if (unavailableBatch)
                    {
                        // The grid row is stored as i + 1, so grid row 0 is written as rowNum 1,
                        // matching the colNum numbering that starts at 1 in BuildCommonSettingXml.
                        rowColors.Add(Tuple.Create<int, int>(i + 1, gray));
                    }
                    else if (isExpired)
                    {
                        rowColors.Add(Tuple.Create<int, int>(i + 1, red));
                    }
                    else if (binNotAllocatedCorrectly)
                    {
                        rowColors.Add(Tuple.Create<int, int>(i + 1, blue));
                    }
                }
                // The collected row colours are applied in one UpdateFromXML call.
                commonSetting.UpdateFromXML(BuildCommonSettingXml(rowColors, gridColumnsCount));
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns, rows, commonSetting);
            }
        }

        /// <summary>
        /// Same flow as the bin variant, but the last branch also matches any row that is neither
        /// unavailable nor expired, so every row gets a colour: gray, red, otherwise blue.
        /// </summary>
        private static void VisualBehaviourOnAvailbleBatches(Grid grd, DataTable datatable)
        {
            bool noColorBatches = NoColorBatches();
            if (noColorBatches)
            {
                return;
            }
            var commonSetting = grd.CommonSetting;
            var rows = grd.Rows;
            var columns = grd.Columns;

            int rowsCount = rows.Count;
            int gridColumnsCount = columns.Count;
            try
            {
                if (rowsCount == 0)
                {
                    return;
                }
                int red = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(255, 0, 0));
                int blue = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(0, 19, 127));
                int gray = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(160, 160, 160));
                bool respectExpirationDate = RespectExpirationDate();
                DateTime companyDate = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate();
                string color = string.Empty;
                string noColor = string.Empty;

                List<Tuple<int, int>> rowColors = new List<Tuple<int, int>>();
                for (int i = 0; i < rowsCount; i++)
                {
                    int dataTableIndex = grd.GetDataTableRowIndex(i);
                    ObtainColors(datatable, dataTableIndex, respectExpirationDate, companyDate, ref color, ref noColor, out bool unavailableBatch, out bool isExpired, out bool binNotAllocatedCorrectly);
                    if (unavailableBatch)
                    {
                        rowColors.Add(Tuple.Create<int, int>(i + 1, gray));
                    }
                    else if (isExpired)
                    {
                        rowColors.Add(Tuple.Create<int, int>(i + 1, red));
                    }
                    else if (binNotAllocatedCorrectly || (!unavailableBatch && !isExpired))
                    {
                        rowColors.Add(Tuple.Create<int, int>(i + 1, blue));
                    }
                }
                commonSetting.UpdateFromXML(BuildCommonSettingXml(rowColors, gridColumnsCount));
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns, rows, commonSetting);
            }
        }

        /// <summary>
        /// Builds a CommonSetting element with one Row per entry, and each Row holds one Cell for
        /// every column from 1 to gridColumnsCount, all with the same fontColor. Example: two
        /// entries and three columns give two Row elements with three Cell elements each; an empty
        /// list gives an empty Rows element.
        /// </summary>
        private static string BuildCommonSettingXml(List<Tuple<int, int>> rowColors, int gridColumnsCount)
        {
            XElement commonSetting = new XElement("CommonSetting");
            XElement rows = new XElement("Rows");
            commonSetting.Add(rows);
            foreach (var rowWithColor in rowColors)
            {
                var row = new XElement("Row", new XAttribute("rowNum", rowWithColor.Item1));
                var cells = new XElement("Cells");
                for (int i = 1; i <= gridColumnsCount; i++)
                {
                    cells.Add(new XElement("Cell", new XAttribute("colNum", i), new XAttribute("fontColor", rowWithColor.Item2)));
                }
                row.Add(cells);
                rows.Add(row);
            }
            return commonSetting.ToString();
        }
    }
}
