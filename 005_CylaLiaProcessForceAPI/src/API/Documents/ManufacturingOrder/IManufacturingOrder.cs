/*
 * Declares the typed view of a manufacturing order. The header has DocEntry, DocNum and Series,
 * together with item and revision, status, quantities and scheduling dates, plus twelve child line
 * collections reached through getter-only properties. Items, co-products, scraps and phantoms
 * share IManufacturingOrderComponent, so code can read or write any of these four kinds of line
 * through one type. Each child interface is also an enumerable of itself and has an IsRowFilled.
 * The operation, property, input/output and resource children repeat U_RtgCode and U_RtgOprCode on
 * every line.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    /// <summary>Manufacturing order (UDO DORBEFEN_ManufacOrd, header DORBEFEN_OMOR).</summary>
    public partial interface IManufacturingOrder : IUDOBean
    {
        /// <summary>
        /// The token the order was opened with; the beans shown take a token in their constructors,
        /// and their queries run with it.
        /// </summary>
        string Token { get; }
        UDFItems UDFItems { get; }
        /// <summary>
        /// Where the master-data beans here have a Code, the order has DocEntry, DocNum and Series
        /// instead.
        /// </summary>
        int DocEntry { get; set; }
        int DocNum { get; set; }
        int Series { get; set; }
        string U_ItemCode { get; set; }
        string U_Revision { get; set; }
        string U_Description { get; set; }
        ManufacturingOrderStatus U_Status { get; set; }
        double U_Quantity { get; set; }
        double U_ActualQty { get; set; }
        double U_Factor { get; set; }
        string U_Warehouse { get; set; }
        string U_BOMCode { get; set; }
        string U_RtgCode { get; set; }
        string U_SubcontractorCode { get; set; }
        string U_Classification { get; set; }
        int U_Priority { get; set; }
        YesNoType U_Freeze { get; set; }
        PF_MORSchedulingMthd U_SchedulingMtd { get; set; }
        /// <summary>
        /// Dates and times are separate DateTime properties: U_RequiredDate goes with
        /// U_RequiredTime, and the planned start, planned end and recommendation start and end come
        /// in the same kind of pair, each read and set as two values.
        /// </summary>
        DateTime U_RequiredDate { get; set; }
        DateTime U_RequiredTime { get; set; }
        DateTime U_PlannedStartDate { get; set; }
        DateTime U_PlannedStartTime { get; set; }
        DateTime U_PlannedEndDate { get; set; }
        DateTime U_PlannedEndTime { get; set; }
        DateTime U_CloseDate { get; set; }
        DateTime U_RecommendationStartDate { get; set; }
        DateTime U_RecommendationStartTime { get; set; }
        DateTime U_RecommendationEndDate { get; set; }
        DateTime U_RecommendationEndTime { get; set; }
        /// <summary>
        /// Twelve child collections, each with only a getter, so callers work on the lines through
        /// the collection the order holds.
        /// </summary>
        IManufacturingOrderItems Items { get; }
        IManufacturingOrderCoproducts Coproducts { get; }
        IManufacturingOrderScraps Scraps { get; }
        IManufacturingOrderPhantoms Phantoms { get; }
        IManufacturingOrderSalesOrders SalesOrders { get; }
        IManufacturingOrderRoutings Routings { get; }
        IManufacturingOrderRoutingOperations RoutingOperations { get; }
        IManufacturingOrderRoutingOperationProperties RoutingOperationProperties { get; }
        IManufacturingOrderRoutingOperationInputOutput RoutingOperationInputOutput { get; }
        IManufacturingOrderRoutingOperationInputOutputProperties RoutingOperationInputOutputProperties { get; }
        IManufacturingOrderRoutingOperationResources RoutingOperationResources { get; }
        IManufacturingOrderAttachments Attachments { get; }
    }

    /// <summary>Component lines shared by items, co-products, scraps and phantoms; as a collection, the current line.</summary>
    public interface IManufacturingOrderComponent : IUDOChildBean
    {
        /// <summary>
        /// These thirteen fields and IsRowFilled are common to the four component interfaces, whose
        /// own bodies are empty.
        /// </summary>
        int U_LineNum { get; set; }
        int U_Sequence { get; set; }
        string U_ItemCode { get; set; }
        string U_Revision { get; set; }
        string U_Description { get; set; }
        string U_WhsCode { get; set; }
        string U_IssueType { get; set; }
        string U_Formula { get; set; }
        double U_Result { get; set; }
        double U_ActualQty { get; set; }
        double U_ItemCost { get; set; }
        double U_FixedCost { get; set; }
        double U_VariableCost { get; set; }
        /// <summary>
        /// The interfaces fix only the signature of IsRowFilled, so what counts as a filled row is
        /// left to each implementation.
        /// </summary>
        bool IsRowFilled();
    }

    /// <summary>Manufacturing order items (table DORBEFEN_MOR3); as a collection, the current line.</summary>
    public partial interface IManufacturingOrderItems : IManufacturingOrderComponent, IEnumerable<IManufacturingOrderItems>
    {
    }

    /// <summary>Manufacturing order co-products (table DORBEFEN_MOR1); as a collection, the current line.</summary>
    public partial interface IManufacturingOrderCoproducts : IManufacturingOrderComponent, IEnumerable<IManufacturingOrderCoproducts>
    {
    }

    /// <summary>Manufacturing order scraps (table DORBEFEN_MOR4); as a collection, the current line.</summary>
    public partial interface IManufacturingOrderScraps : IManufacturingOrderComponent, IEnumerable<IManufacturingOrderScraps>
    {
    }

    /// <summary>Manufacturing order phantoms (table DORBEFEN_MOR2); as a collection, the current line.</summary>
    public interface IManufacturingOrderPhantoms : IManufacturingOrderComponent, IEnumerable<IManufacturingOrderPhantoms>
    {
    }

    /// <summary>Sales order lines the order is made for (table DORBEFEN_MOR6).</summary>
    public partial interface IManufacturingOrderSalesOrders : IUDOChildBean, IEnumerable<IManufacturingOrderSalesOrders>
    {
        /// <summary>
        /// The sales order is referenced by an int U_DocEntry and a string U_DocNo, with U_LineNo
        /// for the line.
        /// </summary>
        int U_DocEntry { get; set; }
        string U_DocNo { get; set; }
        int U_LineNo { get; set; }
        string U_ItemCode { get; set; }
        string U_ItemName { get; set; }
        double U_Quantity { get; set; }
        string U_WhsCode { get; set; }
        /// <summary>
        /// VisOrder appears only here among the order's child interfaces.
        /// </summary>
        int VisOrder { get; set; }
        bool IsRowFilled();
    }

    /// <summary>Routings of the order (table DORBEFEN_MOR11).</summary>
    public interface IManufacturingOrderRoutings : IUDOChildBean, IEnumerable<IManufacturingOrderRoutings>
    {
        string U_RtgCode { get; set; }
        /// <summary>
        /// U_IsDefault is a string, not the YesNoType that the header uses for U_Freeze.
        /// </summary>
        string U_IsDefault { get; set; }
        bool IsRowFilled();
    }

    /// <summary>Operations of the order's routing (table DORBEFEN_MOR12).</summary>
    public partial interface IManufacturingOrderRoutingOperations : IUDOChildBean, IEnumerable<IManufacturingOrderRoutingOperations>
    {
        int U_LineNum { get; set; }
        /// <summary>
        /// U_RtgCode and U_RtgOprCode are declared again on the property, input/output,
        /// input/output property and resource lines below.
        /// </summary>
        string U_RtgCode { get; set; }
        string U_OprCode { get; set; }
        int U_RtgOprCode { get; set; }
        int U_OprSequence { get; set; }
        int U_OprOverlayCode { get; set; }
        bool IsRowFilled();
    }

    /// <summary>Properties of the routing operations (table DORBEFEN_MOR13).</summary>
    public interface IManufacturingOrderRoutingOperationProperties : IUDOChildBean, IEnumerable<IManufacturingOrderRoutingOperationProperties>
    {
        int U_LineNum { get; set; }
        string U_RtgCode { get; set; }
        string U_OprCode { get; set; }
        int U_RtgOprCode { get; set; }
        string U_PrpCode { get; set; }
        bool IsRowFilled();
    }

    /// <summary>Input/output components of the routing operations (table DORBEFEN_MOR14).</summary>
    public partial interface IManufacturingOrderRoutingOperationInputOutput : IUDOChildBean, IEnumerable<IManufacturingOrderRoutingOperationInputOutput>
    {
        int U_LineNum { get; set; }
        string U_RtgCode { get; set; }
        string U_OprCode { get; set; }
        int U_RtgOprCode { get; set; }
        int U_IOOprCode { get; set; }
        string U_ItemCode { get; set; }
        /// <summary>
        /// Type and direction are enums, ManufacturingComponentType and ItemDirection, while
        /// U_BaseLine is an int and U_Ratio and U_Quantity are doubles.
        /// </summary>
        ManufacturingComponentType U_ItemType { get; set; }
        ItemDirection U_Direction { get; set; }
        int U_BaseLine { get; set; }
        double U_Ratio { get; set; }
        double U_Quantity { get; set; }
        bool IsRowFilled();
    }

    /// <summary>Properties of the operation input/output components (table DORBEFEN_MOR15).</summary>
    public partial interface IManufacturingOrderRoutingOperationInputOutputProperties : IUDOChildBean, IEnumerable<IManufacturingOrderRoutingOperationInputOutputProperties>
    {
        int U_LineNum { get; set; }
        string U_RtgCode { get; set; }
        /// <summary>
        /// Unlike the other routing children, these lines carry no U_OprCode; U_RtgOprCode and
        /// U_IOOprCode are the fields they share with the input/output lines.
        /// </summary>
        int U_RtgOprCode { get; set; }
        int U_IOOprCode { get; set; }
        string U_PrpCode { get; set; }
        bool IsRowFilled();
    }

    /// <summary>Resources of the routing operations (table DORBEFEN_MOR16).</summary>
    public partial interface IManufacturingOrderRoutingOperationResources : IUDOChildBean, IEnumerable<IManufacturingOrderRoutingOperationResources>
    {
        int U_LineNum { get; set; }
        string U_RtgCode { get; set; }
        string U_OprCode { get; set; }
        int U_RtgOprCode { get; set; }
        /// <summary>
        /// Each resource line has its own U_RtgOprRscCode, alongside U_RtgOprCode and U_RscCode.
        /// </summary>
        int U_RtgOprRscCode { get; set; }
        string U_RscCode { get; set; }
        bool IsRowFilled();
    }

    /// <summary>Attachments of the order (table DORBEFEN_MOR19).</summary>
    public interface IManufacturingOrderAttachments : IUDOChildBean, IEnumerable<IManufacturingOrderAttachments>
    {
        /// <summary>
        /// U_FullPath, U_AttPath and U_AttFileName are kept as separate strings, plus the date
        /// U_AttDate.
        /// </summary>
        string U_FullPath { get; set; }
        string U_AttPath { get; set; }
        string U_AttFileName { get; set; }
        DateTime U_AttDate { get; set; }
        bool IsRowFilled();
    }
}
