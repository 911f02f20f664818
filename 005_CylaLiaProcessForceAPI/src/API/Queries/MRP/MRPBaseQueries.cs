using CylaLia.Core.DI.Database;
using System.Linq;
using System;
using System.Globalization;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.Queries.MRP
{
    public partial class MRPBaseQueries
    {
        /// <summary>
        /// The bill of materials of the item's revision that is its default for MRP (item details
        /// revision with IsMrpDefault = 'Y'): BomCode; no row when there is none.
        /// </summary>
        public CTRecordset GetDefaultForMrpBillOfMaterialsCode(string token, string itemCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT B.\"Code\" AS \"BomCode\" FROM \"@DORBEFEN_OBOM\" B " +
                "INNER JOIN \"@DORBEFEN_OIDT\" T0 ON T0.\"U_ItemCode\" = B.\"U_ItemCode\" " +
                "INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" AND T1.\"U_Code\" = B.\"U_Revision\" " +
                "WHERE B.\"U_ItemCode\" = @p0 AND T1.\"U_IsMrpDefault\" = 'Y'", itemCode);
            return rs;
        }

        /// <summary>The item's default preferred vendor (DORBEFEN_PVR1 line with IsDefault = 'Y'): U_VendorCode; no row when there is none.</summary>
        public CTRecordset GetDefaultVendorCode(string token, string itemCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT T0.\"U_VendorCode\" FROM \"@DORBEFEN_PVR1\" T0 " +
                "WHERE T0.\"U_ItemCode\" = @p0 AND T0.\"U_IsDefault\" = 'Y' ORDER BY T0.\"LineId\"", itemCode);
            return rs;
        }

        /// <summary>
        /// The item's preferred vendors valid on the date (no start or end date counts as open), in
        /// line order: U_VendorCode, U_Percentage.
        /// </summary>
        public CTRecordset GetItemVendors(string token, string itemCode, System.DateTime date)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT T0.\"U_VendorCode\", T0.\"U_Percentage\" FROM \"@DORBEFEN_PVR1\" T0 " +
                "WHERE T0.\"U_ItemCode\" = @p0 AND (T0.\"U_StartDate\" IS NULL OR T0.\"U_StartDate\" <= @p1) " +
                "AND (T0.\"U_EndDate\" IS NULL OR T0.\"U_EndDate\" >= @p1) ORDER BY T0.\"LineId\"", itemCode, date.Date);
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.MRP
{
    public partial class MRPBaseQueries
    {
        /// <summary>The number of bills of materials (DORBEFEN_OBOM) the item has: one column.</summary>
        public CTRecordset CheckProductTree(string token, string itemCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT COUNT(*) AS \"BomCount\" FROM \"@DORBEFEN_OBOM\" B WHERE B.\"U_ItemCode\" = @p0", itemCode);
            return rs;
        }
    }
}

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

namespace CylaLia.ProcessForce.API.Queries.MRP
{
    public partial class MRPBaseQueries
    {
        /// <summary>
        /// The manufacturing orders made for lines of the sales order given (their sales order lines,
        /// table DORBEFEN_MOR6), one row per order and line, by position: DocEntry, LineId (of the
        /// order's sales order line), U_ItemCode, U_Description, DocNum, U_Status, U_Quantity,
        /// U_RequiredDate, U_LineNo (the sales order's line); and U_IsViaMRP.
        /// </summary>
        public CTRecordset GetListOfAssignedManufacturingOrdersForSalesOrder(string token, int salesOrderDocEntry)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT T0.\"DocEntry\", T1.\"LineId\", T0.\"U_ItemCode\", T0.\"U_Description\", T0.\"DocNum\", T0.\"U_Status\", " +
                "T0.\"U_Quantity\", T0.\"U_RequiredDate\", T1.\"U_LineNo\", T1.\"U_IsViaMRP\" " +
                "FROM \"@DORBEFEN_OMOR\" T0 INNER JOIN \"@DORBEFEN_MOR6\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" " +
                "WHERE T1.\"U_DocEntry\" = @p0 ORDER BY T0.\"DocNum\", T1.\"LineId\"",
                salesOrderDocEntry);
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.MRP
{
    public partial class MRPBaseQueries
    {
        /// <summary>
        /// The unit price of making the item revision in the warehouse, as the order recommendation
        /// transfer prices a manufacturing row: the rolled total (U_TCTotal) of its costed bill of
        /// materials in the cost category "000" (DORBEFEN_ITC5 of its item costing DORBEFEN_OITC).
        /// </summary>
        public CTRecordset GetProductionOrderUnitPrice(string token, string itemCode, string revisionCode, string whsCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT T0.\"U_TCTotal\" FROM \"@DORBEFEN_ITC5\" T0 JOIN \"@DORBEFEN_OITC\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                "WHERE T1.\"U_ItemCode\" = @p0 AND T1.\"U_RevCode\" = @p1 AND T1.\"U_CostCategoryCode\" = @p2 AND T0.\"U_WhsCode\" = @p3",
                itemCode, revisionCode, "000", whsCode);
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.MRP
{
    public partial class MRPBaseQueries
    {
        /// <summary>
        /// The item's price for one unit of measure (by its code), as the order recommendation grid
        /// prices a row whose unit was changed: the unit price of the item (ITM9) in the first price
        /// list that has one; 0 when none has (the callers read a price of 0 or less as not found).
        /// </summary>
        public double GetUoMPrice(string token, string itemCode, string uomCode)
        {
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery(
                    "SELECT T0.\"Price\" FROM \"ITM9\" T0 INNER JOIN \"OUOM\" T1 ON T1.\"UomEntry\" = T0.\"UomEntry\" " +
                    "WHERE T0.\"ItemCode\" = @p0 AND T1.\"UomCode\" = @p1 ORDER BY T0.\"PriceList\"", itemCode, uomCode);
                if (rs.RecordCount == 0)
                    return 0;
                return Convert.ToDouble(rs.Fields.Item("Price").Value, CultureInfo.InvariantCulture);
            }
        }
    }
}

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

namespace CylaLia.ProcessForce.API.Queries.MRP
{
    public partial class MRPBaseQueries
    {
        /// <summary>
        /// Whether the vendor is the default vendor (U_IsDefault "Y") of the item's preferred vendors
        /// (@DORBEFEN_OPVR, lines @DORBEFEN_PVR1).
        /// </summary>
        public bool IsVendorTheDefaultPreferredVendor(string token, string itemCode, string vendorCode)
        {
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery("SELECT T1.\"LineId\" FROM \"@DORBEFEN_OPVR\" T0 INNER JOIN \"@DORBEFEN_PVR1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "WHERE T0.\"U_ItemCode\" = @p0 AND T1.\"U_VendorCode\" = @p1 AND T1.\"U_IsDefault\" = 'Y'", itemCode, vendorCode);
                return rs.RecordCount > 0;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.MRP
{
    /// <summary>
    /// Queries of the MRP order recommendation tools on the company's units of measure, special
    /// prices and document series.
    /// </summary>
    public partial class MRPBaseQueries
    {
        private const string ItemUnitsSelect =
            "SELECT T0.\"UgpEntry\" AS \"GroupId\", T1.\"UomEntry\" AS \"Entry\", T1.\"UomCode\" AS \"Code\", T1.\"UomName\" AS \"Name\", " +
            "T0.\"AltQty\" AS \"Quantity\", T0.\"BaseQty\" AS \"BaseUnitQuantity\", " +
            "CASE WHEN T2.\"BaseUom\" = T0.\"UomEntry\" THEN 'Y' ELSE 'N' END AS \"IsDefault\" " +
            "FROM \"UGP1\" T0 INNER JOIN \"OUOM\" T1 ON T1.\"UomEntry\" = T0.\"UomEntry\" " +
            "INNER JOIN \"OUGP\" T2 ON T2.\"UgpEntry\" = T0.\"UgpEntry\" ";

        /// <summary>
        /// The units of a unit of measure group, one row each: Entry, Code, Name, Quantity (of the
        /// unit), BaseUnitQuantity (of the base unit it stands for), IsDefault ("Y" for the group's
        /// base unit).
        /// </summary>
        public CTRecordset GetItemUnits(string token, int groupId)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(ItemUnitsSelect + "WHERE T0.\"UgpEntry\" = @p0 ORDER BY T0.\"LineNum\", T0.\"UomEntry\"", groupId);
            return rs;
        }

        /// <summary>The units of every unit of measure group, as GetItemUnits gives them, with their GroupId.</summary>
        public CTRecordset GetItemUnitsForAllItems(string token)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(ItemUnitsSelect + "ORDER BY T0.\"UgpEntry\", T0.\"LineNum\", T0.\"UomEntry\"");
            return rs;
        }

        /// <summary>The special price of the item for the vendor: Price (after discount), Discount (percent), Currency; no row when there is none.</summary>
        public CTRecordset GetSpecialPriceForMrpVendor(string token, string itemCode, string vendorCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT \"Price\", \"Discount\", \"Currency\" FROM \"OSPP\" WHERE \"ItemCode\" = @p0 AND \"CardCode\" = @p1", itemCode, vendorCode);
            return rs;
        }

        /// <summary>
        /// The unlocked document series of the objects whose series groups the user may use, one row
        /// each: ObjectCode, Series, SeriesName.
        /// </summary>
        public CTRecordset GetUserSeries(string token, List<string> objectCodes, List<int> seriesGroups)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            var values = new List<object>();
            values.AddRange(objectCodes ?? new List<string>());
            string objects = values.Count == 0 ? "NULL" : string.Join(", ", values.Select((p, i) => "@p" + i));
            var groups = (seriesGroups ?? new List<int>()).Select(p => (object)p.ToString()).ToList();
            string groupList = groups.Count == 0 ? "NULL" : string.Join(", ", groups.Select((p, i) => "@p" + (values.Count + i)));
            values.AddRange(groups);
            rs.DoQuery("SELECT \"ObjectCode\", \"Series\", \"SeriesName\" FROM \"NNM1\" WHERE \"ObjectCode\" IN (" + objects + ") " +
                "AND \"GroupCode\" IN (" + groupList + ") AND COALESCE(\"Locked\", 'N') = 'N' ORDER BY \"ObjectCode\", \"Series\"", values.ToArray());
            return rs;
        }
    }
}
