namespace CylaLia.ProcessForce.Database.Tables.InventoryRegister
{
    // The table's name, which the first commit does not give: the only lines table of the header
    // DORBEFEN_OIRG, named as the other lines tables are (DORBEFEN_OLPL: DORBEFEN_LPL1, ...).
    partial class InventoryRegisterLines
    {
        protected override string TableName => "DORBEFEN_IRG1";
    }
}
