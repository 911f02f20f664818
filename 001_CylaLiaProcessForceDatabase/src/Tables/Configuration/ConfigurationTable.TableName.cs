namespace CylaLia.ProcessForce.Database.Tables.Configuration
{
    // The table's name, which the first commit does not give: the settings table that
    // AfterUpdateUDO reads as "@DORBEFEN_CONFIG" (and the add-on's code reads its U_DbVer from).
    partial class ConfigurationTable
    {
        protected override string TableName => "DORBEFEN_CONFIG";

        // The user object's code, under which the add-on's code asks for its general service.
        protected override string ObjectCode => "DORBEFEN_Config";

        private string TABLENAME => TableName;

        private string TABLE_DESC => TableDescription;
    }
}
