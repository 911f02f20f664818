namespace CylaLia.ProcessForce.Database.Tables.OrderRecommendation
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_ORCM
    // with U_CardCode and U_OrdRcmDocNo, and the user fields set up copies the client's ORCM fields to it.
    partial class OrderRecommendationTable
    {
        protected override string TableName => "DORBEFEN_ORCM";
    }
}
