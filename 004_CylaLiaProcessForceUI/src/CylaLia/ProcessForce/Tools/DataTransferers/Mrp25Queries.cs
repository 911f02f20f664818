namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    /// <summary>
    /// The queries of the MRP selection criteria screen's transfer (OrderRecommendationDataTransferer
    /// .9/.10), written from their callers: the caller gives the values as the parameters named below,
    /// puts the conditions' text into the placeholder with string.Format and reads the columns named below.
    /// </summary>
    internal static class Mrp25Queries
    {
        /// <summary>
        /// The MRP run's recommendations (@DORBEFEN_OMRC) of the scenario @Scenario not closed (U_Opened C)
        /// with an item between @ItemFrom and @ItemTo and a partner between @VendorFrom and @VendorTo (an
        /// empty bound is none), then the conditions {0}: item (OITM), revision (@DORBEFEN_IDT1), partner
        /// (OCRD) and its price list's price (ITM1), units of the item's unit group (OUGP, OUOM: purchase,
        /// inventory, sales).
        /// </summary>
        internal const string GetRecommendationsHANA = @"SELECT T0.""Code"" AS ""RecommendationId"", T0.""U_DocumentType"" AS ""DocumentType"",
 T0.""U_ItemCode"" AS ""ItemCode"", COALESCE(I.""ItemName"", '') AS ""ItemName"",
 COALESCE(T0.""U_InvntQty"", 0) AS ""InventoryQuantity"", COALESCE(T0.""U_OpenInvntQty"", 0) AS ""AlreadyCreatedQuantity"",
 COALESCE(T0.""U_InvntUoM"", '') AS ""InventoryUoM"", COALESCE(T0.""U_Revision"", '') AS ""RevisionCode"", COALESCE(R.""U_Description"", '') AS ""RevisionName"",
 T0.""U_DueDate"" AS ""DueDate"", COALESCE(T0.""U_CardCode"", '') AS ""VendorCode"", COALESCE(C.""CardName"", '') AS ""VendorName"",
 COALESCE(P.""Price"", 0) AS ""VendorPrice"", COALESCE(P.""Currency"", '') AS ""VendorCurrency"",
 COALESCE(I.""UgpEntry"", -1) AS ""GroupBaseUoMId"", COALESCE(G.""UgpCode"", '') AS ""GroupBaseUoM"",
 COALESCE(PU.""UomCode"", COALESCE(I.""BuyUnitMsr"", '')) AS ""PurchaseUoMCode"", COALESCE(PU.""UomName"", COALESCE(I.""BuyUnitMsr"", '')) AS ""PurchaseUoMName"",
 COALESCE(NULLIF(I.""NumInBuy"", 0), 1) AS ""PurchaseUoMToBaseUoMQty"", COALESCE(P.""Price"", 0) * COALESCE(NULLIF(I.""NumInBuy"", 0), 1) AS ""PurchaseUoMCost"",
 COALESCE(IU.""UomCode"", COALESCE(I.""InvntryUom"", '')) AS ""InventoryUoMCode"", COALESCE(IU.""UomName"", COALESCE(I.""InvntryUom"", '')) AS ""InventoryUoMName"",
 1 AS ""InventoryUoMToBaseUoMQty"", COALESCE(P.""Price"", 0) AS ""InvnentoryUoMCost"",
 COALESCE(SU.""UomCode"", COALESCE(I.""SalUnitMsr"", '')) AS ""SalesUoMCode"", COALESCE(SU.""UomName"", COALESCE(I.""SalUnitMsr"", '')) AS ""SalesUoMName"",
 COALESCE(NULLIF(I.""NumInSale"", 0), 1) AS ""SalesUoMToBaseUoMQty"", COALESCE(P.""Price"", 0) * COALESCE(NULLIF(I.""NumInSale"", 0), 1) AS ""SalesUoMCost"",
 COALESCE(T0.""U_WhsCode"", '') AS ""FromWarehouse"", COALESCE(NULLIF(T0.""U_ToWhsCode"", ''), T0.""U_WhsCode"") AS ""ToWarehouse""
FROM ""@DORBEFEN_OMRC"" T0
 LEFT JOIN ""OITM"" I ON I.""ItemCode"" = T0.""U_ItemCode""
 LEFT JOIN ""@DORBEFEN_IDT1"" R ON R.""U_ParentItemCode"" = T0.""U_ItemCode"" AND R.""U_Code"" = T0.""U_Revision""
 LEFT JOIN ""OCRD"" C ON C.""CardCode"" = T0.""U_CardCode""
 LEFT JOIN ""ITM1"" P ON P.""ItemCode"" = T0.""U_ItemCode"" AND P.""PriceList"" = C.""ListNum""
 LEFT JOIN ""OUGP"" G ON G.""UgpEntry"" = I.""UgpEntry""
 LEFT JOIN ""OUOM"" PU ON PU.""UomEntry"" = I.""PUoMEntry""
 LEFT JOIN ""OUOM"" IU ON IU.""UomEntry"" = I.""IUoMEntry""
 LEFT JOIN ""OUOM"" SU ON SU.""UomEntry"" = I.""SUoMEntry""
WHERE T0.""U_ScenarioCode"" = @Scenario AND COALESCE(T0.""U_Opened"", '') <> 'C'
 AND (@ItemFrom = N'' OR T0.""U_ItemCode"" >= @ItemFrom) AND (@ItemTo = N'' OR T0.""U_ItemCode"" <= @ItemTo)
 AND (@VendorFrom = N'' OR T0.""U_CardCode"" >= @VendorFrom) AND (@VendorTo = N'' OR T0.""U_CardCode"" <= @VendorTo)
{0}
ORDER BY T0.""U_DueDate"", T0.""Code""";

        /// <summary>The same on MSSQL (its quoted names and COALESCE read the same there).</summary>
        internal const string GetRecommendations = GetRecommendationsHANA;

        /// <summary>The item's group (OITM ItmsGrpCod) is @ItemGrp.</summary>
        internal const string ItemGroupCondition = @" AND I.""ItmsGrpCod"" = @ItemGrp";

        /// <summary>The partner's group (OCRD GroupCode) is @VendorGrp.</summary>
        internal const string VendorGroupCondition = @" AND C.""GroupCode"" = @VendorGrp";

        /// <summary>The recommendation's document type is @OrderType.</summary>
        internal const string OrderTypeCondition = @" AND T0.""U_DocumentType"" = @OrderType";

        /// <summary>
        /// The rolled cost total (TCTotal) of the item @ItemCode and revision @RevCode in the warehouse
        /// @WhsCode (its item costing's rolled cost lines in cost category 000, @DORBEFEN_OITC/ITC5; ALL: any
        /// warehouse), the used line first.
        /// </summary>
        internal const string GetManufacturingOrderPrice = @"SELECT T1.""U_TCTotal"" AS ""TCTotal""
FROM ""@DORBEFEN_OITC"" T0 JOIN ""@DORBEFEN_ITC5"" T1 ON T1.""Code"" = T0.""Code""
WHERE T0.""U_ItemCode"" = @ItemCode AND T0.""U_RevCode"" = @RevCode AND T0.""U_CostCategoryCode"" = N'000' AND (@WhsCode = N'ALL' OR T1.""U_WhsCode"" = @WhsCode)
ORDER BY CASE WHEN T1.""U_Use"" = 'Y' THEN 0 ELSE 1 END";
    }
}
