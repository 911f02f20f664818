using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    /// <summary>Bill of materials (UDO DORBEFEN_OBOMCode, header DORBEFEN_OBOM).</summary>
    public interface IBillOfMaterial : IUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_ItemCode { get; set; }
        string U_Revision { get; set; }
        IBillOfMaterialItems Items { get; }
        IBillOfMaterialCoProducts CoProducts { get; }
        IBillOfMaterialScraps Scraps { get; }

        /// <summary>Reads the bill of materials of an item revision; 0 when found.</summary>
        int GetByItemCodeAndRevision(string itemCode, string revision);
    }

    /// <summary>Bill of materials lines (table DORBEFEN_BOM1); as a collection, the current line.</summary>
    public interface IBillOfMaterialItems : IUDOChildBean, IEnumerable<IBillOfMaterialItems>
    {
        string U_ItemCode { get; set; }
        string U_Revision { get; set; }
    }

    /// <summary>Bill of materials lines (table DORBEFEN_BOM3); as a collection, the current line.</summary>
    public interface IBillOfMaterialCoProducts : IUDOChildBean, IEnumerable<IBillOfMaterialCoProducts>
    {
        string U_ItemCode { get; set; }
        string U_Revision { get; set; }
    }

    /// <summary>Bill of materials lines (table DORBEFEN_BOM4); as a collection, the current line.</summary>
    public interface IBillOfMaterialScraps : IUDOChildBean, IEnumerable<IBillOfMaterialScraps>
    {
        string U_ItemCode { get; set; }
        string U_Revision { get; set; }
    }
}
