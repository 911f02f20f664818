namespace CylaLia.ProcessForce.Database.Tables.MRP.MRPOrderRecomendation
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OMRC
    // with U_Opened, whose opened statuses an upgrade action sets in it.
    partial class MRPOrderRecomendationTable
    {
        protected override string TableName => "DORBEFEN_OMRC";
    }
}
