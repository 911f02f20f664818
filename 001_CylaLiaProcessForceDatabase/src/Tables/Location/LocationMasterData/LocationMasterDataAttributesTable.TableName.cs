namespace CylaLia.ProcessForce.Database.Tables.Location.LocationMasterData
{
    // The table's name, which no file gives: the one child LocationMasterDataTable (DORBEFEN_OLMD, a
    // judgement) lists, numbered as every header's children here are (the header's name and 1).
    partial class LocationMasterDataAttributesTable
    {
        protected override string TableName => "DORBEFEN_LMD1";
    }
}
