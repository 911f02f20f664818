using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme
{
    /// <summary>What a counter scheme counts (U_Type; the table's default is OCC).</summary>
    public enum CounterSchemeType
    {
        [DatabaseValue("OCC")]
        Occurrence,
        [DatabaseValue("QC")]
        QC,
    }

    /// <summary>The unit of measure a counter scheme counts in (U_UoMType; the table's default is T).</summary>
    public enum CounterSchemeUoMType
    {
        [DatabaseValue("T")]
        TransactionUoM,
        [DatabaseValue("I")]
        InventoryUoM,
    }
}
