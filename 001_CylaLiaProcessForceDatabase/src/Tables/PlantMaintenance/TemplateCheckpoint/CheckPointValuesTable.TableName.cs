namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.TemplateCheckpoint
{
    // The table's name: the checkpoint screen's values matrix (second tab) is DORBEFEN_TCH2.
    partial class CheckPointValuesTable
    {
        protected override string TableName => "DORBEFEN_TCH2";
    }
}
