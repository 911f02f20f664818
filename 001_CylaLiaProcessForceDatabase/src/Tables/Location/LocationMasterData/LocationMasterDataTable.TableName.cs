namespace CylaLia.ProcessForce.Database.Tables.Location.LocationMasterData
{
    // The table's name, which no file gives: a judgement after the class (the location master data, "O"
    // and three letters as the add-on's master data tables are named); its object takes the same code.
    partial class LocationMasterDataTable
    {
        protected override string TableName => "DORBEFEN_OLMD";
    }
}
