/*
 * Collects the current user's system permissions and then the document series that user may use
 * when creating order recommendations. InitializeUserPermissions checks each entry of
 * SeriesGroupsPermissions for the company's logged-in user and stores the granted numbers in
 * UserPermissions. RetrieveUserSeries passes those numbers, with the five object codes, to the
 * series query. It then files each returned row by document type and series. The two public
 * collections are the only state shared between the calls.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Queries.MRP;
using CylaLia.ProcessForce.MRPCreationCenter;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    internal class OrderRecommendationSeriesManager
    {
        /// <summary>
        /// Each key is passed to GetSystemPermission, and its number is added to UserPermissions
        /// when that check passes; all ten entries are checked on every initialization.
        /// </summary>
        private static readonly Dictionary<string, int> SeriesGroupsPermissions = new Dictionary<string, int>
        {
            { "218", 1 },
            { "219", 2 },
            { "220", 3 },
            { "221", 4 },
            { "222", 5 },
            { "223", 6 },
            { "224", 7 },
            { "225", 8 },
            { "226", 9 },
            { "227", 10 },
        };

        /// <summary>
        /// These codes are both sent to the series query and matched back by
        /// GetDocumentEnumeration, so changing one here changes both the request and the mapping.
        /// </summary>
        public const string PurchaseRequestSeriesId = "1470000113";
        public const string PurchaseQuotationSeriesId = "540000006";
        public const string PurchaseOrderSeriesId = "22";
        public const string InventoryTransferRequestSeriesId = "1250000001";
        public const string ManufacturingOrderSeriesId = "DORBEFEN_ManufacOrd";

        public List<int> UserPermissions { get; set; }

        public Dictionary<OrderRecommendationDocuments, Dictionary<string, string>> UserSeries { get; set; }

        /// <summary>
        /// Both collections start empty; nothing is loaded until the public methods run.
        /// </summary>
        public OrderRecommendationSeriesManager()
        {
            UserPermissions = new List<int>(1);
            UserSeries = new Dictionary<OrderRecommendationDocuments, Dictionary<string, string>>(1);
        }

        public void RetrieveUserSeries()
        {
            var seriesIds = new List<string>() { PurchaseRequestSeriesId, PurchaseQuotationSeriesId, PurchaseOrderSeriesId, InventoryTransferRequestSeriesId, ManufacturingOrderSeriesId };
            // UserPermissions is passed as it stands, so InitializeUserPermissions must run first
            // for the query to receive any permissions. The using block disposes the recordset on
            // the early return too.
            using (var seriesRs = new MRPBaseQueries().GetUserSeries("", seriesIds, UserPermissions))
            {
                var recordCount = seriesRs.RecordCount;
                if (recordCount == 0)
                    return;
                // Each pass reads the current row and then calls MoveNext; without that call the
                // first row would be read recordCount times.
                for (int i = 0; i < recordCount; i++)
                {
                    // Object codes that match none of the five constants are filed under Unknown
                    // rather than dropped.
                    OrderRecommendationDocuments docType = GetDocumentEnumeration(seriesRs.Fields.Item("ObjectCode").Value);
                    var series = seriesRs.Fields.Item("Series").Value.ToString();
                    var seriesName = seriesRs.Fields.Item("SeriesName").Value;
                    // UserSeries is never cleared, so repeated calls merge results, and a series
                    // seen again for the same type keeps the latest name.
                    if (!UserSeries.ContainsKey(docType))
                    {
                        UserSeries.Add(docType, new Dictionary<string, string>(1));
                    }
                    if (!UserSeries[docType].ContainsKey(series))
                    {
                        UserSeries[docType].Add(series, seriesName);
                    }
                    else
                    {
                        UserSeries[docType][series] = seriesName;
                    }
                    seriesRs.MoveNext();
                }
            }
        }

        /// <summary>
        /// For example, "22" maps to PurchaseOrder, while any unlisted code maps to Unknown.
        /// </summary>
        private OrderRecommendationDocuments GetDocumentEnumeration(string value)
        {
            switch (value)
            {
                case PurchaseRequestSeriesId:
                    return OrderRecommendationDocuments.PurchaseRequest;

                case PurchaseQuotationSeriesId:
                    return OrderRecommendationDocuments.PurchaseQuotation;

                case PurchaseOrderSeriesId:
                    return OrderRecommendationDocuments.PurchaseOrder;

                case InventoryTransferRequestSeriesId:
                    return OrderRecommendationDocuments.InventoryTransferRequest;

                case ManufacturingOrderSeriesId:
                    return OrderRecommendationDocuments.ManufacturingOrder;

                default:
                    return OrderRecommendationDocuments.Unknown;
            }
        }

        public void InitializeUserPermissions()
        {
            // Clearing first keeps a repeated call from adding the same numbers twice.
            UserPermissions.Clear();
            var sUserName = ConnectionHolder.Company.UserName;
            SBObob sBObob = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoBridge);
            try
            {
                foreach (KeyValuePair<string, int> seriesGroup in SeriesGroupsPermissions)
                {
                    var _rs = sBObob.GetSystemPermission(sUserName, seriesGroup.Key);
                    try
                    {
                        // A group with no rows is treated as not granted; the finally below still
                        // releases the recordset on continue.
                        if (_rs.RecordCount == 0)
                            continue;
                        var _fields = _rs.Fields;
                        var _canceled = _fields.Item(0);
                        try
                        {
                            // Only the exact value "1" grants: for example, key "220" returning
                            // "1" adds 3.
                            if (_canceled.Value == "1")
                            {
                                UserPermissions.Add(seriesGroup.Value);
                            }
                        }
                        finally
                        {
                            // The field objects are released before the recordset that owns them.
                            Memory.ReleaseComObject(_canceled);
                            Memory.ReleaseComObject(_fields);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(_rs);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(sBObob);
            }
        }
    }
}
