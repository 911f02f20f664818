namespace CylaLia.ProcessForce.Database.Tables.Routings
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ARTG: the archive is "A" and the name without its leading "O"); its code as the API reads it.
    partial class RoutingTable
    {
        protected override string TableName => "DORBEFEN_ORTG";

        protected override string ObjectCode => "DORBEFEN_Routing";
    }
}
