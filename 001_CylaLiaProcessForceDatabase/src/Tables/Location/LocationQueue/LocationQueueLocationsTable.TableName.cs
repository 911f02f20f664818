namespace CylaLia.ProcessForce.Database.Tables.Location.LocationQueue
{
    // The table's name, which no file gives: the one child LocationQueueTable (DORBEFEN_OLQU, a
    // judgement) lists, numbered as every header's children here are (the header's name and 1).
    partial class LocationQueueLocationsTable
    {
        protected override string TableName => "DORBEFEN_LQU1";
    }
}
