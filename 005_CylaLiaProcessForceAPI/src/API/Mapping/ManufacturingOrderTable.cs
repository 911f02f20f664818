namespace CylaLia.ProcessForce.API.Mapping
{
    /// <summary>The manufacturing order's header table, as the queries name it.</summary>
    public static class ManufacturingOrderTable
    {
        public const string TableName = "@DORBEFEN_OMOR";
    }
}
