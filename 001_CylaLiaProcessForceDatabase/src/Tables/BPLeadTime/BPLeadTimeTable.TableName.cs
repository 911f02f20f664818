namespace CylaLia.ProcessForce.Database.Tables.BPLeadTime
{
    // The table's name, which no file gives: a judgement after the class (the business partners' lead
    // times, "O" and three letters as the add-on's master data tables are named); its object takes the
    // same code, as the class's OBJECT_CODE falls back to the table's name.
    partial class BPLeadTimeTable
    {
        protected override string TableName => "DORBEFEN_OBLT";
    }
}
