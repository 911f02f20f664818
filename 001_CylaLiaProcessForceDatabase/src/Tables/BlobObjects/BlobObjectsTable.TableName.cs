namespace CylaLia.ProcessForce.Database.Tables.BlobObjects
{
    // The table's name, which no file gives (a judgement): DORBEFEN_BLOB, after the class. The framework's
    // BlobManager keeps the labels' files in it (TableCode = the label's code, TableName = its table).
    partial class BlobObjectsTable
    {
        protected override string TableName => "DORBEFEN_BLOB";
    }
}
