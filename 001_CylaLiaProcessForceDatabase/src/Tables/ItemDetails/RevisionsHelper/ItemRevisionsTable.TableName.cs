namespace CylaLia.ProcessForce.Database.Tables.ItemDetails.RevisionsHelper
{
    // The object's code is the one the documents' revision list opens (ItemRevisionsHelper.AddRevisionCodeCfl:
    // object DORBEFEN_ItemRevisions, its U_Code picked, filtered by U_ItemCode and U_Status, the fields of
    // this class; the item details' revision lines, DORBEFEN_IDT1, have U_ParentItemCode instead). The
    // table's name, which no file gives, is a judgement after the class (item revisions, "O" and three
    // letters as the add-on's master data tables are named).
    partial class ItemRevisionsTable
    {
        protected override string TableName => "DORBEFEN_OIRV";

        protected override string ObjectCode => "DORBEFEN_ItemRevisions";
    }
}
