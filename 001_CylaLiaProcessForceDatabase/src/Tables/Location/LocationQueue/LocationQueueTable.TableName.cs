namespace CylaLia.ProcessForce.Database.Tables.Location.LocationQueue
{
    // The table's name, which no file gives: a judgement after the class (the items' location queues, "O"
    // and three letters as the add-on's master data tables are named); its object takes the same code.
    partial class LocationQueueTable
    {
        protected override string TableName => "DORBEFEN_OLQU";
    }
}
