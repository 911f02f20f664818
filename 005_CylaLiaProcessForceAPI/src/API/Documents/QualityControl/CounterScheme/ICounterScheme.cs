/*
 * Declares a counter scheme's fields, with type, unit-of-measure type and goods-receipt flag as
 * enums; unlike the other quality control interfaces here, it extends only IUDOBean.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme
{
    /// <summary>A quality control counter scheme (UDO DORBEFEN_OCTR).</summary>
    public interface ICounterScheme : IUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        CounterSchemeType U_Type { get; set; }
        CounterSchemeUoMType U_UoMType { get; set; }
        YesNoType U_GoodsReceiptPo { get; set; }
    }
}
