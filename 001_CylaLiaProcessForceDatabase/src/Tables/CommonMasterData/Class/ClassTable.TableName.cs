namespace CylaLia.ProcessForce.Database.Tables.CommonMasterData.Class
{
    // The table's name, which the first commit does not give: the API's object of the same
    // fields reads it (DORBEFEN_OCLS); its code as the API reads it.
    partial class ClassTable
    {
        protected override string TableName => "DORBEFEN_OCLS";

        protected override string ObjectCode => "DORBEFEN_Class";
    }
}
