/*
 * Provides the Order Recommendation form handler's helpers for reading document settings. It
 * claims item events only for one form type, looks up the business place of a warehouse through an
 * MRP query, and reads consolidation flags and document series numbers from the form's user data
 * sources. Both form readers take COM objects from the form's data sources and release them in a
 * finally block, so they are freed whether the read succeeds or throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Queries.MRP;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.Tools.Validators;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// The base event machinery routes an item event to this handler only when this returns
        /// true, so the match on the form type string limits it to the Order Recommendation form.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_OrdRec";
        }

        /// <summary>
        /// Returns the business place ID and name for a warehouse code, reading the fields at the
        /// recordset's current position. An empty string is passed as the query's first argument.
        /// </summary>
        private KeyValuePair<string, string> GetBusinessPlacesForWarehouse(string whsCode)
        {
            using (var bplIdsRecordset = new MRPBaseQueries().GetBusinessPlaceForWarehouse("", whsCode))
            {
                // With no rows the result is default(KeyValuePair), whose Key and Value are both
                // null rather than empty strings, so callers see null here but never null when a
                // row exists.
                if (bplIdsRecordset.RecordCount == 0)
                    return default(KeyValuePair<string, string>);

                var bplId = bplIdsRecordset.Fields.Item("BPLId").Value.ToString();
                var bplName = bplIdsRecordset.Fields.Item("BPLName").Value;
                // Null or empty field values are normalised to "", so a found warehouse with no
                // business place yields ("", "") instead of nulls.
                return new KeyValuePair<string, string>(string.IsNullOrEmpty(bplId) ? "" : bplId, string.IsNullOrEmpty(bplName) ? "" : bplName);
            }
        }

        /// <summary>
        /// Builds a flag per document kind telling whether its lines are consolidated. The three
        /// purchase kinds share the single ConsPurDoc setting, so they are always switched
        /// together. An empty value or "N" means false, and any other value, for example "Y", means
        /// true. The result always holds exactly five entries.
        /// </summary>
        private Dictionary<OrderRecommendationDocuments, bool> GetConsolidationSettings(Form form)
        {
            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var consPurDoc = userDataSources.Item("ConsPurDoc");
            var consInvReq = userDataSources.Item("ConsInvReq");
            var consManOrd = userDataSources.Item("ConsManOrd");
            try
            {
                // The capacity of 1 is only an initial size, and the dictionary grows to hold all
                // five entries added below.
                var result = new Dictionary<OrderRecommendationDocuments, bool>(1);

                if (string.IsNullOrEmpty(consPurDoc.ValueEx) || consPurDoc.ValueEx == "N")
                {
                    result.Add(OrderRecommendationDocuments.PurchaseRequest, false);
                    result.Add(OrderRecommendationDocuments.PurchaseQuotation, false);
                    result.Add(OrderRecommendationDocuments.PurchaseOrder, false);
                }
                else
                {
                    result.Add(OrderRecommendationDocuments.PurchaseRequest, true);
                    result.Add(OrderRecommendationDocuments.PurchaseQuotation, true);
                    result.Add(OrderRecommendationDocuments.PurchaseOrder, true);
                }

                if (string.IsNullOrEmpty(consInvReq.ValueEx) || consInvReq.ValueEx == "N")
                {
                    result.Add(OrderRecommendationDocuments.InventoryTransferRequest, false);
                }
                else
                {
                    result.Add(OrderRecommendationDocuments.InventoryTransferRequest, true);
                }

                if (string.IsNullOrEmpty(consManOrd.ValueEx) || consManOrd.ValueEx == "N")
                {
                    result.Add(OrderRecommendationDocuments.ManufacturingOrder, false);
                }
                else
                {
                    result.Add(OrderRecommendationDocuments.ManufacturingOrder, true);
                }
                
                return result;
            }
            finally
            {
                // Releases are done in the reverse order of acquisition, child data sources before
                // their parent collections, and they run even if building the dictionary throws.
                Memory.ReleaseComObject(consManOrd);
                Memory.ReleaseComObject(consInvReq);
                Memory.ReleaseComObject(consPurDoc);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
            }
        }

        /// <summary>
        /// Returns the series number only for document kinds that some order marked for creation
        /// requires. For example, if only a purchase request and a manufacturing order have Create
        /// set, the result has just those two keys, so callers must not assume every kind is
        /// present.
        /// </summary>
        private Dictionary<OrderRecommendationDocuments, int> GetDocumentSeries(Form form, List<OrderData> orders)
        {
            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var prSerUserDataSource = userDataSources.Item("PurReqSrs");
            var pqSerUserDataSource = userDataSources.Item("PurQuoSrs");
            var poSerUserDataSource = userDataSources.Item("PurOrdSrs");
            var irSerUserDataSource = userDataSources.Item("InvReqSrs");
            var moSerUserDataSource = userDataSources.Item("ManOrdSrs");
            try
            {
                var resultSeries = new Dictionary<OrderRecommendationDocuments, int>(1);

                // Orders whose Create flag is false are ignored, so their types need no series to
                // be set on the form.
                var typesOfCreatedOrders = orders.Where(x => x.Create).Select(x => x.OrderType).ToList();

                try
                {
                    // Each block converts the form's series value with Convert.ToInt32, which
                    // throws on an empty or non-numeric string. The catch replaces any such
                    // failure with a translated "series is not defined" message for that document
                    // kind, and the original exception is not kept.
                    if(typesOfCreatedOrders.Contains(OrderType.PurchaseRequest))
                    {
                        var prValue = Convert.ToInt32(prSerUserDataSource.ValueEx);
                        resultSeries.Add(OrderRecommendationDocuments.PurchaseRequest, prValue);
                    }
                }
                catch
                {
                    throw new Exception(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OrderRecommendation_PurchaseRequestSeriesIsNotDefinedError"));
                }

                try
                {
                    if (typesOfCreatedOrders.Contains(OrderType.PurchaseQuotation))
                    {
                        var pqValue = Convert.ToInt32(pqSerUserDataSource.ValueEx);
                        resultSeries.Add(OrderRecommendationDocuments.PurchaseQuotation, pqValue);
                    }
                }
                catch
                {
                    throw new Exception(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OrderRecommendation_PurchaseQuotationSeriesIsNotDefinedError"));
                }

                try
                {
                    if (typesOfCreatedOrders.Contains(OrderType.PurchaseOrder))
                    {
                        var poValue = Convert.ToInt32(poSerUserDataSource.ValueEx);
                        resultSeries.Add(OrderRecommendationDocuments.PurchaseOrder, poValue);
                    }
                }
                catch
                {
                    throw new Exception(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OrderRecommendation_PurchaseOrderSeriesIsNotDefinedError"));
                }

                try
                {
                    if (typesOfCreatedOrders.Contains(OrderType.InventoryTransferRequest))
                    {
                        var irValue = Convert.ToInt32(irSerUserDataSource.ValueEx);
                        resultSeries.Add(OrderRecommendationDocuments.InventoryTransferRequest, irValue);
                    }
                }
                catch
                {
                    throw new Exception(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OrderRecommendation_InventoryTransferRequestIsNotDefinedError"));
                }

                try
                {
                    if (typesOfCreatedOrders.Contains(OrderType.ManufacturingOrder))
                    {
                        var moValue = Convert.ToInt32(moSerUserDataSource.ValueEx);
                        resultSeries.Add(OrderRecommendationDocuments.ManufacturingOrder, moValue);
                    }
                }
                catch
                {
                    throw new Exception(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OrderRecommendation_ManufacturingOrderIsNotDefinedError"));
                }


                return resultSeries;
            }
            finally
            {
                // The five series data sources and their parent collections are released here even
                // when a missing-series exception is propagating from the blocks above.
                Memory.ReleaseComObject(moSerUserDataSource);
                Memory.ReleaseComObject(irSerUserDataSource);
                Memory.ReleaseComObject(poSerUserDataSource);
                Memory.ReleaseComObject(pqSerUserDataSource);
                Memory.ReleaseComObject(prSerUserDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
            }
        }
    }
}
