using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    /// <summary>Manufacturing order (UDO DORBEFEN_ManufacOrd, header DORBEFEN_OMOR).</summary>
    public partial interface IManufacturingOrder : IUDOBean
    {
        int DocEntry { get; set; }
        int DocNum { get; set; }
        string U_ItemCode { get; set; }
        string U_Revision { get; set; }
        IManufacturingOrderItems Items { get; }
        IManufacturingOrderCoproducts Coproducts { get; }
        IManufacturingOrderScraps Scraps { get; }
    }

    /// <summary>Manufacturing order lines (table DORBEFEN_MOR1); as a collection, the current line.</summary>
    public interface IManufacturingOrderItems : IUDOChildBean, IEnumerable<IManufacturingOrderItems>
    {
        string U_ItemCode { get; set; }
        string U_Revision { get; set; }
    }

    /// <summary>Manufacturing order lines (table DORBEFEN_MOR3); as a collection, the current line.</summary>
    public interface IManufacturingOrderCoproducts : IUDOChildBean, IEnumerable<IManufacturingOrderCoproducts>
    {
        string U_ItemCode { get; set; }
        string U_Revision { get; set; }
    }

    /// <summary>Manufacturing order lines (table DORBEFEN_MOR4); as a collection, the current line.</summary>
    public interface IManufacturingOrderScraps : IUDOChildBean, IEnumerable<IManufacturingOrderScraps>
    {
        string U_ItemCode { get; set; }
        string U_Revision { get; set; }
    }
}
