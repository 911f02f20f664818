namespace CylaLia.ProcessForce.UI.Forms.Custom.BillOfMaterials
{
    // UIDs of the bill of materials form (UI/Forms/Custom/BillOfMaterials/DORBEFEN_BillOfMaterialsForm.xml,
    // as its handlers name them) and its header table as 001 declares it.
    partial class BillOfMaterialsForm
    {
        private const string BOM_DB_TABLE = "@DORBEFEN_OBOM";
        private const string ITEMS_MATRIX_UID = "Items";
        private const string CO_PRODUCTS_MATRIX_UID = "CoProducts";
        private const string SCRAPS_MATRIX_UID = "Scraps";
        private const string PHANTOMS_MATRIX_UID = "Phantoms";
        private const string ISSUE_TYPE_COLUMN_ID = "issueType";
        private const string DISTRIBUTIONROLE_ITEM_UID = "dstRulBox";
    }
}
