namespace CylaLia.ProcessForce.Database.Tables.ItemTextGroup
{
    // The table's name, which the first commit does not give: the API's item text group and the
    // screen's form XML name its table and its UDO DORBEFEN_ItemTxtGrp.
    partial class ItemTextGroupTable
    {
        protected override string TableName => "DORBEFEN_ItemTxtGrp";
    }
}
