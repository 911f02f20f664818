/*
 * Two paths turn SAP Business One UI data tables into typed lists. GetDocumentNo takes the values
 * in column "7" of the destination table as a document-number range and queries the matching order
 * recommendations for a given AbsNo. The static isDuplicatingEnabled flag selects which query
 * runs, and with it whether vendor codes come back. GetOrders serialises a data table to XML and
 * parses it row by row into MrpRow objects, then into OrderData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Queries.MRP;
using CylaLia.ProcessForce.Tools.MRP;
using CylaLia.ProcessForce.Tools.Validators;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    partial class OrderRecommendationDataTransferer
    {
        /// <summary>
        /// Must be populated before GetDocumentNo runs, because that method reads every one of its
        /// rows.
        /// </summary>
        SAPbouiCOM.DataTable destination;
        /// <summary>
        /// Static, so one value is shared by every instance; GetDocumentNo uses it to pick between
        /// the duplicate query and the plain query.
        /// </summary>
        private static bool isDuplicatingEnabled;

        /// <summary>
        /// AbsNo goes through Convert.ToInt32, so a non-numeric value throws and reaches the catch
        /// block, which wraps it.
        /// </summary>
        public List<ProcessedOrderRecommendation> GetDocumentNo(string AbsNo)
        {
            var documentNoList = new List<string>(1);
            // Only the minimum and maximum of these values are used, as the bounds of the query
            // range.
            for (var i = 0; i < destination.Rows.Count; i++)
            {
                documentNoList.Add(destination.GetValue("7", i));
            }
            // With no rows there is no range to query, so an empty list is returned without
            // touching the database.
            if (documentNoList.Count == 0)
                return new List<ProcessedOrderRecommendation>(1);

            // When this branch runs it always returns or throws, so the plain query below runs
            // only when duplicating is off.
            if (isDuplicatingEnabled)
            {
                try
                {
                    // Min and Max compare strings, not numbers: for values "9" and "10", Min is
                    // "10" and Max is "9".
                    using (var recordset = new MRPBaseQueries().GetDuplicateOrderRecommendationDocumentIds(string.Empty, documentNoList.Min(), documentNoList.Max(), Convert.ToInt32(AbsNo), ConnectionHolder.GetCompanyDate(string.Empty)))
                    {
                        var recordCount = recordset.RecordCount;
                        if (recordCount == 0)
                            return new List<ProcessedOrderRecommendation>(1);

                        var ordersToReprocessing = new List<ProcessedOrderRecommendation>();
                        for (var i = 0; i < recordCount; i++)
                        {
                            // CardCode is set only in this branch; results from the plain query
                            // leave it unassigned.
                            var processedRecommendation = new ProcessedOrderRecommendation
                            {
                                DocumentId = recordset.Fields.Item("DocEntry").Value,
                                CardCode = recordset.Fields.Item("U_VendorCode").Value,
                                ItemCode = recordset.Fields.Item("ItemCode").Value
                            };

                            ordersToReprocessing.Add(processedRecommendation);
                            // MoveNext is needed on each pass; without it every entry would repeat
                            // the first record.
                            recordset.MoveNext();
                        }
                        return ordersToReprocessing;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception($"Recommendation data retrieving failure: {ex.Message}", ex);
                }
            }

            try
            {
                using (var recordset = new MRPBaseQueries().GetOrderRecommendationDocumentIds(string.Empty, documentNoList.Min(),
                    documentNoList.Max(), Convert.ToInt32(AbsNo)))
                {
                    var recordCount = recordset.RecordCount;
                    if (recordCount == 0)
                        return new List<ProcessedOrderRecommendation>();

                    var ordersToReprocessing = new List<ProcessedOrderRecommendation>();
                    for (var i = 0; i < recordCount; i++)
                    {
                        var processedRecommendation = new ProcessedOrderRecommendation
                        {
                            DocumentId = recordset.Fields.Item("DocEntry").Value,
                            ItemCode = recordset.Fields.Item("ItemCode").Value
                        };

                        ordersToReprocessing.Add(processedRecommendation);
                        recordset.MoveNext();
                    }
                    return ordersToReprocessing;
                }
            }
            catch (Exception ex)
            {
                // The original exception stays attached as InnerException, and its message is
                // prefixed.
                throw new Exception($"Recommendation data retrieving failure: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Row keys are numbered from 1 in document order, and each row gets its own cell
        /// dictionary.
        /// </summary>
        private static List<MrpRow> ExtractDataTableRows(string xmlData)
        {
            var doc = XDocument.Parse(xmlData);
            var i = 1;
            var rowsPerKeys = new Dictionary<int, Dictionary<MrpColumn, string>>(1);
            var retList = new List<MrpRow>(1);
            foreach (var row in doc.Descendants("Row").Select(node => node).ToList())
            {
                rowsPerKeys.Add(i, new Dictionary<MrpColumn, string>(1));
                var currentRowCells = row.Descendants("Cell").Select(node => node);
                var userDefinedColumns = new Dictionary<string, object>(1);
                foreach (var cell in currentRowCells)
                {
                    var columnUiid = cell.Element("ColumnUid").Value;
                    // Columns starting with "U_" are stored by their raw name in a separate
                    // dictionary. Every other column goes through the explicit conversion to
                    // MrpColumn.
                    if (columnUiid.StartsWith("U_"))
                    {
                        // Add throws ArgumentException if the same ColumnUid appears twice within
                        // one row.
                        userDefinedColumns.Add(columnUiid, cell.Element("Value").Value);
                    }
                    else
                    {
                        // A cell missing its ColumnUid or Value element makes .Value throw
                        // NullReferenceException.
                        rowsPerKeys[i].Add((MrpColumn)columnUiid, cell.Element("Value").Value);
                    }
                }

                retList.Add(new MrpRow(rowsPerKeys[i], userDefinedColumns, true, false));
                i++;
            }
            return retList;
        }

        public static List<OrderData> GetOrders(SAPbouiCOM.DataTable dataTable)
        {
            // A null table gives an empty list rather than an exception.
            if (dataTable == null)
                return new List<OrderData>(1);
            try
            {
                var retList = new List<OrderData>(1);
                foreach (var dataRow in ExtractDataTableRows(dataTable.GetAsXML()))
                {
                    retList.Add(new OrderData(dataRow));
                }
                return retList;
            }
            catch (Exception ex)
            {
                // Any XML parse or conversion failure from ExtractDataTableRows is rethrown here
                // with this prefix and the inner exception kept.
                throw new Exception($"Order data extraction failure: {ex.Message}", ex);
            }
        }
    }
}
