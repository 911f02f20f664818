namespace CylaLia.ProcessForce.Database.Tables.QualityControl.Counter
{
    // The table's name, which no file gives: a judgement after the class (the running counters of the
    // counter schemes, DORBEFEN_OCTR; "O" and three letters as the add-on's tables are named). A table
    // without object: the install makes no user object for it.
    partial class CounterTable
    {
        protected override string TableName => "DORBEFEN_OCNT";
    }
}
