namespace CylaLia.ProcessForce.UI.Constants
{
    /// <summary>The add-on's own screens: their form types and the items their code looks up.</summary>
    internal static partial class CustomForms
    {
        internal static partial class MOR
        {
            /// <summary>The sales orders selector of a manufacturing order (its form XML names the same).</summary>
            internal static class SalesOrdersSelector
            {
                public const string FormType = "DORBEFEN_SOSF";
                public const string Matrix = "data";
                public const string RowNoColumn = "rowNoCol";
                public const string DocumentEntryColumn = "docEntCol";
                public const string DocumentNoColumn = "docNoCol";
                public const string DocumentLineNoColumn = "lineNoCol";
                public const string ItemCodeColumn = "itmCodCol";
                public const string ItemDescriptionColumn = "itmDscCol";
                public const string QuantityColumn = "itmQtyCol";
                public const string WarehouseCodeColumn = "whsCodCol";
                public const string SalesLineColumn = "salesLn";
            }
        }
    }
}
