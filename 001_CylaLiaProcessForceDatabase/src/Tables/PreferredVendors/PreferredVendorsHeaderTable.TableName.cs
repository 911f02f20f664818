namespace CylaLia.ProcessForce.Database.Tables.PreferredVendors
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OPVR
    // as the header of DORBEFEN_PVR1, the preferred vendors' lines.
    partial class PreferredVendorsHeaderTable
    {
        protected override string TableName => "DORBEFEN_OPVR";
    }
}
