namespace CylaLia.ProcessForce.Database.Tables.Weight
{
    // The table's name, which no file gives: a judgement after the class (the weighings' log next to the
    // weight documents, DORBEFEN_OWDC; "O" and three letters as the add-on's tables are named). A table
    // without object: the install makes no user object for it.
    partial class WeightLogTable
    {
        protected override string TableName => "DORBEFEN_OWLG";
    }
}
