namespace CylaLia.ProcessForce.Database.Tables.MRP.MRPOrderRecomendation
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AMRC1: the archive is "A" and the name without its leading "O").
    partial class OrderRecomendationLinksTable
    {
        protected override string TableName => "DORBEFEN_MRC1";
    }
}
