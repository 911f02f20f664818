using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.MRP
{
    public partial class MRPBaseQueries
    {
        /// <summary>Each item's unit of measure group (UomGroupCode) and its purchase and inventory units' codes and names.</summary>
        public CTRecordset GetItemsUnitOfMeasureData()
        {
            CTRecordset rs = QueryManager.CreateRecordset(string.Empty);
            rs.DoQuery(
                "SELECT T0.\"ItemCode\", T1.\"UomCode\" AS \"PurchaseUomCode\", T1.\"UomName\" AS \"PurchaseUomName\", " +
                "T2.\"UomCode\" AS \"InventoryUomCode\", T2.\"UomName\" AS \"InventoryUomName\", T0.\"UgpEntry\" AS \"UomGroupCode\" " +
                "FROM \"OITM\" T0 LEFT JOIN \"OUOM\" T1 ON T1.\"UomEntry\" = T0.\"PUoMEntry\" " +
                "LEFT JOIN \"OUOM\" T2 ON T2.\"UomEntry\" = T0.\"IUoMEntry\"");
            return rs;
        }

        /// <summary>The vendors (partners of type S): Code, Name.</summary>
        public CTRecordset GetVendorsNames()
        {
            CTRecordset rs = QueryManager.CreateRecordset(string.Empty);
            rs.DoQuery("SELECT \"CardCode\" AS \"Code\", \"CardName\" AS \"Name\" FROM \"OCRD\" WHERE \"CardType\" = @p0", "S");
            return rs;
        }

        /// <summary>
        /// The client's recommendations (ORCM) of one MRP result (ObjAbs) whose items lie between the two
        /// item codes, in item and entry order: DocEntry, ItemCode.
        /// </summary>
        public CTRecordset GetOrderRecommendationDocumentIds(string token, string fromItemCode, string toItemCode, int absEntry)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT \"DocEntry\", \"ItemCode\" FROM \"ORCM\" WHERE \"ObjAbs\" = @p0 AND \"ItemCode\" >= @p1 AND \"ItemCode\" <= @p2 " +
                "ORDER BY \"ItemCode\", \"DocEntry\"", absEntry, fromItemCode, toItemCode);
            return rs;
        }

        /// <summary>
        /// As GetOrderRecommendationDocumentIds, one row per recommendation and preferred vendor of its item
        /// valid on the date (DORBEFEN_PVR1, as the grid repeats a row per vendor): DocEntry, U_VendorCode, ItemCode.
        /// </summary>
        public CTRecordset GetDuplicateOrderRecommendationDocumentIds(string token, string fromItemCode, string toItemCode, int absEntry, DateTime date)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT T0.\"DocEntry\", T1.\"U_VendorCode\", T0.\"ItemCode\" FROM \"ORCM\" T0 " +
                "INNER JOIN \"@DORBEFEN_PVR1\" T1 ON T1.\"U_ItemCode\" = T0.\"ItemCode\" " +
                "WHERE T0.\"ObjAbs\" = @p0 AND T0.\"ItemCode\" >= @p1 AND T0.\"ItemCode\" <= @p2 " +
                "AND (T1.\"U_StartDate\" IS NULL OR T1.\"U_StartDate\" <= @p3) AND (T1.\"U_EndDate\" IS NULL OR T1.\"U_EndDate\" >= @p3) " +
                "ORDER BY T0.\"ItemCode\", T0.\"DocEntry\", T1.\"LineId\"", absEntry, fromItemCode, toItemCode, date.Date);
            return rs;
        }

        /// <summary>The client's recommendations of a status (ORCM Status) with the vendor of their processed record: DocEntry, U_CardCode.</summary>
        public CTRecordset GetOpenRecommendationData(string token, string status)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT T0.\"DocEntry\", T1.\"U_CardCode\" FROM \"ORCM\" T0 LEFT JOIN \"@DORBEFEN_ORCM\" T1 ON T1.\"U_OrdRcmDocNo\" = T0.\"DocEntry\" " +
                "WHERE T0.\"Status\" = @p0", status);
            return rs;
        }

        /// <summary>Lowers the client's recommendation's quantity by what a created document took of it.</summary>
        public void UpdateRecommendationQuantity(string token, int docEntry, double quantity)
        {
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
                rs.DoQuery("UPDATE \"ORCM\" SET \"Quantity\" = \"Quantity\" - @p0 WHERE \"DocEntry\" = @p1", quantity, docEntry);
        }

        /// <summary>Closes the client's recommendation (Status C), once nothing of it is left.</summary>
        public void UpdateRecommendationStatus(string token, int docEntry)
        {
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
                rs.DoQuery("UPDATE \"ORCM\" SET \"Status\" = @p0 WHERE \"DocEntry\" = @p1", "C", docEntry);
        }
    }
}
