/*
 * Holds the string constants that the manufacturing order form's partial class uses for its form
 * type, header table, matrices, child tables, combo boxes and columns, so each name is spelled in
 * one place.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrder
{
    // UIDs of the manufacturing order form (UI/Forms/Custom/ManufacturingOrder/DORBEFEN_ManufacturingOrderForm.xml,
    // as its handlers name them) and the fields of the tables 001 declares for the order.
    partial class ManufacturingOrderForm
    {
        private const string FORM_TYPE = "DORBEFEN_ManufacOrd";
        /// <summary>
        /// The leading "@" marks a user-defined table as the client's database names it; the child
        /// table names below are given without it.
        /// </summary>
        private const string MOR_DB_TABLE = "@DORBEFEN_OMOR";
        private const string SERIES_COMBO_BOX_ID = "Series";
        private const string DOCNUM_TEXT_DB = "DocNum";
        private const string REVISION_COMBO_BOX_ID = "Revision";
        private const string DISTRIBUTIONROLE_ITEM_UID = "dstRulBox";
        /// <summary>
        /// The value a yes/no field holds when it is set to yes.
        /// </summary>
        private const string YES_TXT = "Y";

        private const string ITEMS_MATRIX_UID = "Items";
        private const string CO_PRODUCTS_MATRIX_UID = "CoProducts";
        private const string SCRAPS_MATRIX_UID = "Scraps";
        private const string PHANTOMS_MATRIX_UID = "Phantoms";
        private const string SALES_ORDERS_MATRIX_UID = "SalesOrd";
        private const string DOCUMENTS_MATRIX_UID = "Documents";

        /// <summary>
        /// These three matrices pair in order with the three tables below: operation resources with
        /// MOR16, resource properties with MOR17 and operation properties with MOR13.
        /// </summary>
        private const string MANUFACTURING_ORDER_OPERATION_RESOURCE_MATRIX_UID = "OprRscGrd";
        private const string MANUFACTURING_ORDER_RESOURCE_PROPERTIES_MATRIX_UID = "ResPrpGrd";
        private const string OPERATIONS_PROPERTIES_MATRIX_UID = "OperPrpGrd";
        private const string MANUFACTURING_ORDER_OPERATION_RESOURCE_TABLE = "DORBEFEN_MOR16";
        private const string MANUFACTURING_ORDER_RESOURCE_PROPERTIES_TABLE = "DORBEFEN_MOR17";
        private const string OPERATIONS_PROPERTIES_TABLE = "DORBEFEN_MOR13";
        private const string OPER_OPC_COMBOBOX = "operOPCbx";
        private const string OPER_RPC_COMBOBOX = "operRPCbx";
        private const string RSC_RPC_COMBOBOX = "rscRPCbx";

        /// <summary>
        /// One field per cost-accounting dimension, 1 to 5: the first has no number suffix, so
        /// dimension 1 is U_OcrCode and dimension 2 is U_OcrCode2.
        /// </summary>
        private const string DIMESION_1_FIELD = "U_OcrCode";
        private const string DIMESION_2_FIELD = "U_OcrCode2";
        private const string DIMESION_3_FIELD = "U_OcrCode3";
        private const string DIMESION_4_FIELD = "U_OcrCode4";
        private const string DIMESION_5_FIELD = "U_OcrCode5";

        // Columns of the Documents data table.
        private const string DOCENTRY_FIELD = "DocEntry";
        private const string LINENUM_FIELD = "LineNum";
        private const string OPERENTRY_FIELD = "OperEntry";
        private const string BASEENTRY_FIELD = "BaseEntry";
        private const string BASELINE_FIELD = "BaseLine";
        private const string ITEMCODE_FIELD = "ItemCode";
        private const string ITEM_LINE_FIELD = "ItemLine";
        private const string QUANTITY_EDIT_UID = "Quantity";
        private const string WHSCODE_FIELD = "WhsCode";
        private const string REVTRANSID_FIELD = "RevTransId";
    }
}
