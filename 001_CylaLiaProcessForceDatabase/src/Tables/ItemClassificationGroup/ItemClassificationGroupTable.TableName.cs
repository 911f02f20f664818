namespace CylaLia.ProcessForce.Database.Tables.ItemClassificationGroup
{
    // The table's name, which no file gives as a user table may have it: the screen, its handlers and the
    // API object name the object DORBEFEN_ItemClasGrp (the screen's type), 20 characters, one more than a
    // user table's name may have. A judgement: the table is named after the item classification's table
    // (DORBEFEN_OICL) as its group, DORBEFEN_OICG; the object keeps the screen's code.
    partial class ItemClassificationGroupTable
    {
        protected override string TableName => "DORBEFEN_OICG";

        protected override string ObjectCode => "DORBEFEN_ItemClasGrp";
    }
}
