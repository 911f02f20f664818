namespace CylaLia.ProcessForce.Database.Tables.InventoryRegister
{
    // The table's name, which the first commit does not give: the inventory registry screen's form is
    // bound to the document type DORBEFEN_OIRG ([LoadForm(..., documentType: "DORBEFEN_OIRG")]), the object
    // this class registers under its table's name.
    partial class InventoryRegisterTable
    {
        protected override string TableName => "DORBEFEN_OIRG";
    }
}
