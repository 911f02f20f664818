namespace CylaLia.ProcessForce.Database.Tables.OrderlessProductionDocument
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_APRD1: the archive is "A" and the name without its leading "O"), as the add-on's code uses it.
    partial class OrderlessproductionDocumentLinesTable
    {
        protected override string TableName => "DORBEFEN_PRD1";
    }
}
