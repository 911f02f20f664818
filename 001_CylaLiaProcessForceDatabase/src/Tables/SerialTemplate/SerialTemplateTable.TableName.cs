namespace CylaLia.ProcessForce.Database.Tables.SerialTemplate
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_OSTM, code DORBEFEN_SerialTemplate).
    partial class SerialTemplateTable
    {
        protected override string TableName => "DORBEFEN_OSTM";

        protected override string ObjectCode => "DORBEFEN_SerialTemplate";
    }
}
