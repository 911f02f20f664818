using System.Linq;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.MRP
{
    public partial class MRPBaseQueries
    {
        /// <summary>The business place the warehouse belongs to: BPLId, BPLName; no row when it has none.</summary>
        public CTRecordset GetBusinessPlaceForWarehouse(string token, string whsCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT T1.\"BPLId\", T1.\"BPLName\" FROM \"OWHS\" T0 INNER JOIN \"OBPL\" T1 ON T1.\"BPLId\" = T0.\"BPLid\" " +
                "WHERE T0.\"WhsCode\" = @p0", whsCode);
            return rs;
        }

        /// <summary>
        /// The business partner's blanket agreements that fit the parameters: valid on the date, with
        /// a line of the item whose planned quantity covers the quantity: AbsID, Number, the line's UnitPrice and
        /// the agreement's UseDiscnt.
        /// </summary>
        public CTRecordset GetBlanketAgreements(string token, string bpCode, System.DateTime date, string itemCode, double quantity)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT T0.\"AbsID\", T0.\"Number\", T1.\"UnitPrice\", T0.\"UseDiscnt\" FROM \"OOAT\" T0 INNER JOIN \"OAT1\" T1 ON T1.\"AgrNo\" = T0.\"AbsID\" " +
                "WHERE T0.\"BpCode\" = @p0 AND T1.\"ItemCode\" = @p2 AND T0.\"StartDate\" <= @p1 AND T0.\"EndDate\" >= @p1 " +
                "AND T1.\"PlanQty\" >= @p3 ORDER BY T0.\"AbsID\"", bpCode, date.Date, itemCode, quantity);
            return rs;
        }

        /// <summary>
        /// The MRP default revision (item details revision with IsMrpDefault = 'Y') of each of the
        /// items: ItemCode, Code, Name; one row per item that has one.
        /// </summary>
        public CTRecordset GetItemsRevisions(string token, System.Collections.Generic.List<string> items)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            object[] values = (items ?? new System.Collections.Generic.List<string>()).Distinct().Cast<object>().ToArray();
            string list = values.Length == 0 ? "NULL" : string.Join(", ", values.Select((p, i) => "@p" + i));
            rs.DoQuery(
                "SELECT T0.\"U_ParentItemCode\" AS \"ItemCode\", T0.\"U_Code\" AS \"Code\", T0.\"U_Description\" AS \"Name\" FROM \"@DORBEFEN_IDT1\" T0 " +
                "WHERE T0.\"U_IsMrpDefault\" = 'Y' AND T0.\"U_ParentItemCode\" IN (" + list + ") AND T0.\"LineId\" = (SELECT MIN(T1.\"LineId\") " +
                "FROM \"@DORBEFEN_IDT1\" T1 WHERE T1.\"U_ParentItemCode\" = T0.\"U_ParentItemCode\" AND T1.\"U_IsMrpDefault\" = 'Y')", values);
            return rs;
        }

        /// <summary>The item's price in the business partner's price list (OCRD.ListNum in ITM1): Price, Currency.</summary>
        public CTRecordset GetPriceBasedOnBusinessPartnerPriceList(string token, string bpCode, string itemCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT T1.\"Price\", T1.\"Currency\" FROM \"OCRD\" T0 INNER JOIN \"ITM1\" T1 ON T1.\"PriceList\" = T0.\"ListNum\" " +
                "WHERE T0.\"CardCode\" = @p0 AND T1.\"ItemCode\" = @p1", bpCode, itemCode);
            return rs;
        }

        /// <summary>The item's purchasing and inventory units of measure (OITM.PUoMEntry, IUoMEntry in OUOM): PurchaseUomCode, InventoryUomCode.</summary>
        public CTRecordset GetItemBaseUnitCode(string token, string itemCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT P.\"UomCode\" AS \"PurchaseUomCode\", I.\"UomCode\" AS \"InventoryUomCode\" FROM \"OITM\" T0 " +
                "LEFT JOIN \"OUOM\" P ON P.\"UomEntry\" = T0.\"PUoMEntry\" LEFT JOIN \"OUOM\" I ON I.\"UomEntry\" = T0.\"IUoMEntry\" " +
                "WHERE T0.\"ItemCode\" = @p0", itemCode);
            return rs;
        }
    }
}
