namespace CylaLia.ProcessForce.Database.Tables.AdditionalBatchDetails
{
    // The table's name, which no file gives (a judgement): DORBEFEN_ABTPRP, after the class (the
    // additional batch details' properties, header DORBEFEN_OABT), archive "A" before it as its sibling's.
    partial class AdditionalBatchDetailsPropertiesTable
    {
        protected override string TableName => "DORBEFEN_ABTPRP";

        protected override string TableDescription => "Batch Details Properties";

        protected override string ArchiveTableName => "DORBEFEN_AABTPRP";
    }
}
