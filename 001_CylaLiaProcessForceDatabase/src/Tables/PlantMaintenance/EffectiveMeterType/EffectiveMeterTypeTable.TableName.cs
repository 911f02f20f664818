namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.EffectiveMeterType
{
    // The table's name, which the first commit does not give: the API's object of the same
    // fields reads it (DORBEFEN_OEMT); its code as the API reads it.
    partial class EffectiveMeterTypeTable
    {
        protected override string TableName => "DORBEFEN_OEMT";

        protected override string ObjectCode => "DORBEFEN_EMType";
    }
}
