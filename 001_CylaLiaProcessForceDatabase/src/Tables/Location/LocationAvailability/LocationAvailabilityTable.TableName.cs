namespace CylaLia.ProcessForce.Database.Tables.Location.LocationAvailability
{
    // The table's name, which no file gives: a judgement after the class (the location availability
    // periods, "O" and three letters as the add-on's master data tables are named); its object takes the
    // same code.
    partial class LocationAvailabilityTable
    {
        protected override string TableName => "DORBEFEN_OLAV";
    }
}
