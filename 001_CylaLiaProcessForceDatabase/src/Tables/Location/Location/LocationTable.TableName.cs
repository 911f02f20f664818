namespace CylaLia.ProcessForce.Database.Tables.Location.Location
{
    // The table's name, which no file gives: a judgement after the class (the locations, "O" and three
    // letters as the add-on's master data tables are named); its object takes the same code (the obsolete
    // object BeforeUpdateUdo removes, DORBEFEN_Localization, is not this one).
    partial class LocationTable
    {
        protected override string TableName => "DORBEFEN_OLOC";
    }
}
