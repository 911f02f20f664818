namespace CylaLia.ProcessForce.Database.Tables.Weight
{
    // The table's name, which the first commit does not give: the one child WeightDocumentTable
    // (DORBEFEN_OWDC) lists, numbered as every header's children here are (the header's name and 1).
    partial class WeightDocumentLineTable
    {
        protected override string TableName => "DORBEFEN_WDC1";
    }
}
