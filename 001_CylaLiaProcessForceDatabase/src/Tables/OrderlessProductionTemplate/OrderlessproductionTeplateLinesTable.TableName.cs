namespace CylaLia.ProcessForce.Database.Tables.OrderlessProductionTemplate
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_APRT1: the archive is "A" before the name).
    partial class OrderlessproductionTeplateLinesTable
    {
        protected override string TableName => "DORBEFEN_PRT1";
    }
}
