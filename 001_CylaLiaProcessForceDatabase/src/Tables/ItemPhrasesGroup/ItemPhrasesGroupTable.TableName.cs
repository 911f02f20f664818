namespace CylaLia.ProcessForce.Database.Tables.ItemPhrasesGroup
{
    // The table's name, which the first commit does not give: the API's item phrase group
    // (005 API/Documents/ItemPhraseGroup) and the screen's form XML (UI/Forms/Custom/ItemPhrasesGroup)
    // name its table DORBEFEN_ItemPhGrp. The object's code is the type of the screen that edits it
    // (DORBEFEN_ItemPhGrp), under which the API opens it.
    partial class ItemPhrasesGroupTable
    {
        protected override string TableName => "DORBEFEN_ItemPhGrp";
        protected override string ObjectCode => "DORBEFEN_ItemPhGrp";
    }
}
