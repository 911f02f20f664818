namespace CylaLia.ProcessForce.Database.Tables
{
    // The table's name, which the first commit does not give: ChangeRemarksFieldsIntoMemo names its
    // Remarks field in DORBEFEN_OIGC under the UDO DORBEFEN_IdgCategory; the add-on reads it by U_Code.
    partial class IngredientsCategoryTable
    {
        protected override string TableName => "DORBEFEN_OIGC";

        protected override string ObjectCode => "DORBEFEN_IdgCategory";
    }
}
