namespace CylaLia.ProcessForce.Database.Tables.QualityControl.Inspector
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_OINS, code DORBEFEN_Inspector).
    partial class InspectorTable
    {
        protected override string TableName => "DORBEFEN_OINS";

        protected override string ObjectCode => "DORBEFEN_Inspector";
    }
}
