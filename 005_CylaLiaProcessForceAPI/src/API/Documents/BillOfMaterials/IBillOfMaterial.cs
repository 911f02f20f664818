using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    /// <summary>Bill of materials (UDO DORBEFEN_OBOMCode, header DORBEFEN_OBOM).</summary>
    public partial interface IBillOfMaterial : IUDOBean
    {
        string Token { get; }
        UDFItems UDFItems { get; }
        string Code { get; set; }
        string Name { get; set; }
        int DocEntry { get; set; }
        string U_ItemCode { get; set; }
        string U_Revision { get; set; }
        double U_Quantity { get; set; }
        string U_WhsCode { get; set; }
        double U_BatchSize { get; set; }
        IBillOfMaterialItems Items { get; }
        IBillOfMaterialCoProducts CoProducts { get; }
        IBillOfMaterialScraps Scraps { get; }
        IBillOfMaterialPhantoms Phantoms { get; }
        IBillOfMaterialRoutings Routings { get; }
        IBillOfMaterialRoutingOperations RoutingOperations { get; }
        IBillOfMaterialRoutingOperationProperties RoutingOperationProperties { get; }
        IBillOfMaterialRoutingOperationInputOutput RoutingsOperationInputOutput { get; }
        IBillOfMaterialRoutingOperationInputOutputProperties RoutingsOperationInputOutputProperties { get; }
        IBillOfMaterialRoutingOperationResources RoutingOperationResources { get; }
        IBillOfMaterialRoutingOperationResourceProperties RoutingsOperationResourceProperties { get; }
        IBillOfMaterialRoutingOperationRelations RoutingsOperationRelation { get; }

        /// <summary>Reads the bill of materials of an item revision; 0 when found.</summary>
        int GetByItemCodeAndRevision(string itemCode, string revision);
    }

    /// <summary>Bill of materials items (table DORBEFEN_BOM1); as a collection, the current line.</summary>
    public partial interface IBillOfMaterialItems : IUDOChildBean, IEnumerable<IBillOfMaterialItems>
    {
        int U_LineNum { get; set; }
        int U_Sequence { get; set; }
        string U_ItemCode { get; set; }
        string U_Revision { get; set; }
        string U_Description { get; set; }
        string U_WhsCode { get; set; }
        string U_BinCode { get; set; }
        string U_IssueType { get; set; }
        string U_Formula { get; set; }
        double U_Quantity { get; set; }
        double U_Result { get; set; }
        bool IsRowFilled();
    }

    /// <summary>Co-products (table DORBEFEN_BOM3); as a collection, the current line.</summary>
    public partial interface IBillOfMaterialCoProducts : IUDOChildBean, IEnumerable<IBillOfMaterialCoProducts>
    {
        int U_LineNum { get; set; }
        int U_Sequence { get; set; }
        string U_ItemCode { get; set; }
        string U_Revision { get; set; }
        string U_Description { get; set; }
        string U_WhsCode { get; set; }
        string U_BinCode { get; set; }
        string U_IssueType { get; set; }
        string U_Formula { get; set; }
        double U_Quantity { get; set; }
        double U_Result { get; set; }
        bool IsRowFilled();
    }

    /// <summary>Scraps (table DORBEFEN_BOM4); as a collection, the current line.</summary>
    public partial interface IBillOfMaterialScraps : IUDOChildBean, IEnumerable<IBillOfMaterialScraps>
    {
        int U_LineNum { get; set; }
        int U_Sequence { get; set; }
        string U_ItemCode { get; set; }
        string U_Revision { get; set; }
        string U_Description { get; set; }
        string U_WhsCode { get; set; }
        string U_BinCode { get; set; }
        string U_IssueType { get; set; }
        string U_Formula { get; set; }
        double U_Quantity { get; set; }
        double U_Result { get; set; }
        bool IsRowFilled();
    }

    /// <summary>Phantoms (table DORBEFEN_BOM5); as a collection, the current line.</summary>
    public partial interface IBillOfMaterialPhantoms : IUDOChildBean, IEnumerable<IBillOfMaterialPhantoms>
    {
        int U_LineNum { get; set; }
        int U_Sequence { get; set; }
        string U_ItemCode { get; set; }
        string U_Revision { get; set; }
        string U_Description { get; set; }
        string U_WhsCode { get; set; }
        string U_BinCode { get; set; }
        string U_IssueType { get; set; }
        string U_Formula { get; set; }
        double U_Quantity { get; set; }
        double U_Result { get; set; }
        bool IsRowFilled();
    }

    /// <summary>Routings of the bill of materials (table DORBEFEN_BOM11); as a collection, the current line.</summary>
    public interface IBillOfMaterialRoutings : IUDOChildBean, IEnumerable<IBillOfMaterialRoutings>
    {
        string U_RtgCode { get; set; }
        string U_IsDefault { get; set; }
        string U_IsRollUpDefault { get; set; }
        bool IsRowFilled();
    }

    /// <summary>Operations of the routings (table DORBEFEN_BOM12); as a collection, the current line.</summary>
    public partial interface IBillOfMaterialRoutingOperations : IUDOChildBean, IEnumerable<IBillOfMaterialRoutingOperations>
    {
        int U_LineNum { get; set; }
        string U_RtgCode { get; set; }
        string U_OprCode { get; set; }
        int U_RtgOprCode { get; set; }
        int U_OprSequence { get; set; }
        string U_OprOverlayCode { get; set; }
        bool IsRowFilled();
    }

    /// <summary>Properties of the routing operations (table DORBEFEN_BOM13); as a collection, the current line.</summary>
    public partial interface IBillOfMaterialRoutingOperationProperties : IUDOChildBean, IEnumerable<IBillOfMaterialRoutingOperationProperties>
    {
        int U_LineNum { get; set; }
        string U_RtgCode { get; set; }
        string U_OprCode { get; set; }
        int U_RtgOprCode { get; set; }
        string U_PrpCode { get; set; }
        bool IsRowFilled();
    }

    /// <summary>Input/output components of the routing operations (table DORBEFEN_BOM14); as a collection, the current line.</summary>
    public partial interface IBillOfMaterialRoutingOperationInputOutput : IUDOChildBean, IEnumerable<IBillOfMaterialRoutingOperationInputOutput>
    {
        int U_LineNum { get; set; }
        string U_BomCode { get; set; }
        string U_RevCode { get; set; }
        string U_RtgCode { get; set; }
        string U_OprCode { get; set; }
        int U_RtgOprCode { get; set; }
        int U_IOOprCode { get; set; }
        string U_ItemCode { get; set; }
        ManufacturingComponentType U_ItemType { get; set; }
        ItemDirection U_Direction { get; set; }
        int U_BaseLine { get; set; }
        double U_Ratio { get; set; }
        double U_Quantity { get; set; }
        bool IsRowFilled();
    }

    /// <summary>Properties of the operation input/output components (table DORBEFEN_BOM15); as a collection, the current line.</summary>
    public partial interface IBillOfMaterialRoutingOperationInputOutputProperties : IUDOChildBean, IEnumerable<IBillOfMaterialRoutingOperationInputOutputProperties>
    {
        int U_LineNum { get; set; }
        string U_RtgCode { get; set; }
        int U_RtgOprCode { get; set; }
        int U_IOOprCode { get; set; }
        string U_PrpCode { get; set; }
        bool IsRowFilled();
    }

    /// <summary>Resources of the routing operations (table DORBEFEN_BOM16); as a collection, the current line.</summary>
    public partial interface IBillOfMaterialRoutingOperationResources : IUDOChildBean, IEnumerable<IBillOfMaterialRoutingOperationResources>
    {
        int U_LineNum { get; set; }
        string U_RtgCode { get; set; }
        string U_OprCode { get; set; }
        int U_RtgOprCode { get; set; }
        int U_RtgOprRscCode { get; set; }
        string U_RscCode { get; set; }
        bool IsRowFilled();
    }

    /// <summary>Properties of the operation resources (table DORBEFEN_BOM17); as a collection, the current line.</summary>
    public partial interface IBillOfMaterialRoutingOperationResourceProperties : IUDOChildBean, IEnumerable<IBillOfMaterialRoutingOperationResourceProperties>
    {
        int U_LineNum { get; set; }
        string U_RtgCode { get; set; }
        int U_RtgOprCode { get; set; }
        int U_RtgOprRscCode { get; set; }
        string U_RscCode { get; set; }
        string U_PrpCode { get; set; }
        bool IsRowFilled();
    }

    /// <summary>Relations between the routing operations (table DORBEFEN_BOM20); as a collection, the current line.</summary>
    public interface IBillOfMaterialRoutingOperationRelations : IUDOChildBean, IEnumerable<IBillOfMaterialRoutingOperationRelations>
    {
        int U_LineNum { get; set; }
        string U_RtgCode { get; set; }
        string U_PhantomItemCode { get; set; }
        string U_PhantomOprCode { get; set; }
        bool IsRowFilled();
    }
}
