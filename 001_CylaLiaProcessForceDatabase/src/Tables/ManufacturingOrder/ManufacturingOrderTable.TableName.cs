namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AMOR: the archive is "A" and the name without its leading "O"); its code as the API reads it.
    partial class ManufacturingOrderTable
    {
        protected override string TableName => "DORBEFEN_OMOR";

        protected override string ObjectCode => "DORBEFEN_ManufacOrd";
    }
}
