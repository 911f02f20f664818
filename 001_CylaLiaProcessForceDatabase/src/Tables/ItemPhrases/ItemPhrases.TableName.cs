namespace CylaLia.ProcessForce.Database.Tables.ItemPhrases
{
    // The table's name, which the first commit does not give: ChangeRemarksFieldsIntoMemo names its
    // Remarks field in DORBEFEN_OIPH under the UDO DORBEFEN_OIPhra.
    partial class ItemPhrases
    {
        protected override string TableName => "DORBEFEN_OIPH";

        protected override string ObjectCode => "DORBEFEN_OIPhra";
    }
}
