namespace CylaLia.ProcessForce.Database.Tables.Location.LocationAttribute
{
    // The table's name, which no file gives: a judgement after the class (the location attributes, "O"
    // and three letters as the add-on's master data tables are named); its object takes the same code.
    partial class LocationAttributeTable
    {
        protected override string TableName => "DORBEFEN_OLAT";
    }
}
