namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.TemplateCheckpoint
{
    // The table's name: the checkpoint screen's findings matrix (first tab) is DORBEFEN_TCH1, and
    // the inspection and meter reading screens read the selected findings from "@DORBEFEN_TCH1".
    partial class FindingsTable
    {
        protected override string TableName => "DORBEFEN_TCH1";
    }
}
