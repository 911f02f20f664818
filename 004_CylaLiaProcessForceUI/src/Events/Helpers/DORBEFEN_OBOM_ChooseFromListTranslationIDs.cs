/*
 * Translation keys for the OBOM choose-from-list fields. Each key is built as DORBEFEN_OBOM_, then
 * ITEM_ or STANDARD_, then the field name in upper snake case, then _FIELD.
 */
namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    /// <summary>
    /// Translation keys, one for each key in DORBEFEN_OBOM_ChooseFromListFields; keep the member names
    /// paired.
    /// </summary>
    public static class DORBEFEN_OBOM_ChooseFromListTranslationIDs
    {
        // Item fields
        public const string ItemCode = "DORBEFEN_OBOM_ITEM_CODE_FIELD";
        /// <summary>
        /// Keys spell the field from the member name, not from the column; ItemUnitOfMeasure gives
        /// ..._UNIT_OF_MEASURE_FIELD even though its column is U_InventoryUoM.
        /// </summary>
        public const string ItemDescription = "DORBEFEN_OBOM_ITEM_DESCRIPTION_FIELD";
        public const string ItemRevision = "DORBEFEN_OBOM_ITEM_REVISION_FIELD";
        public const string ItemFactor = "DORBEFEN_OBOM_ITEM_FACTOR_FIELD";
        public const string ItemQuantity = "DORBEFEN_OBOM_ITEM_QUANTITY_FIELD";
        public const string ItemUnitOfMeasure = "DORBEFEN_OBOM_ITEM_UNIT_OF_MEASURE_FIELD";

        // Standard SAP's fields
        public const string StandardCode = "DORBEFEN_OBOM_STANDARD_CODE_FIELD";
        /// <summary>
        /// Standard keys follow the member name, so StandardDocEntry, whose column key is "2",
        /// becomes DORBEFEN_OBOM_STANDARD_DOC_ENTRY_FIELD, and StandardTransfered keeps the same
        /// spelling as its field member.
        /// </summary>
        public const string StandardName = "DORBEFEN_OBOM_STANDARD_NAME_FIELD";
        public const string StandardDocEntry = "DORBEFEN_OBOM_STANDARD_DOC_ENTRY_FIELD";
        public const string StandardCanceled = "DORBEFEN_OBOM_STANDARD_CANCELED_FIELD";
        public const string StandardObject = "DORBEFEN_OBOM_STANDARD_OBJECT_FIELD";
        public const string StandardLogInst = "DORBEFEN_OBOM_STANDARD_LOG_INST_FIELD";
        public const string StandardUserSign = "DORBEFEN_OBOM_STANDARD_USER_SIGN_FIELD";
        public const string StandardTransfered = "DORBEFEN_OBOM_STANDARD_TRANSFERED_FIELD";
        public const string StandardCreateDate = "DORBEFEN_OBOM_STANDARD_CREATE_DATE_FIELD";
        public const string StandardCreateTime = "DORBEFEN_OBOM_STANDARD_CREATE_TIME_FIELD";
        public const string StandardUpdateDate = "DORBEFEN_OBOM_STANDARD_UPDATE_DATE_FIELD";
        public const string StandardUpdateTime = "DORBEFEN_OBOM_STANDARD_UPDATE_TIME_FIELD";
        public const string StandardDataSource = "DORBEFEN_OBOM_STANDARD_DATA_SOURCE_FIELD";
    }
}
