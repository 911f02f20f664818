/*
 * Translation keys for the OMOR choose-from-list fields, one for each member of the fields class.
 * Each key is built as DORBEFEN_OMOR_, then ITEM_ or STANDARD_, then the field name in upper snake
 * case, then _FIELD. The standard keys match the OBOM set except for the form prefix, so
 * StandardDocEntry becomes DORBEFEN_OMOR_STANDARD_DOC_ENTRY_FIELD here.
 */
namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    /// <summary>
    /// Translation keys paired by member name with DORBEFEN_OMOR_ChooseFromListFields.
    /// </summary>
    public static class DORBEFEN_OMOR_ChooseFromListTranslationIDs
    {
        // Item fields
        public const string ItemCode = "DORBEFEN_OMOR_ITEM_CODE_FIELD";
        /// <summary>
        /// Item keys spell out the field in full even where the column is abbreviated; for example,
        /// the U_PlannedQty column gets ..._PLANNED_QUANTITY_FIELD.
        /// </summary>
        public const string ItemDescription = "DORBEFEN_OMOR_ITEM_DESCRIPTION_FIELD";
        public const string ItemPlannedQuantity = "DORBEFEN_OMOR_ITEM_PLANNED_QUANTITY_FIELD";
        public const string ItemActualQuantity = "DORBEFEN_OMOR_ITEM_ACTUAL_QUANTITY_FIELD";
        public const string ItemPlannedStartDate = "DORBEFEN_OMOR_ITEM_PLANNED_START_DATE_FIELD";
        public const string ItemPlannedEndDate = "DORBEFEN_OMOR_ITEM_PLANNED_END_DATE_FIELD";
        public const string ItemPriority = "DORBEFEN_OMOR_ITEM_PRIORITY_FIELD";
        public const string ItemRevision = "DORBEFEN_OMOR_ITEM_REVISION_FIELD";
        public const string ItemRequiredDate = "DORBEFEN_OMOR_ITEM_REQUIRED_DATE_FIELD";
        /// <summary>
        /// ItemSchedulingMethod gives SCHEDULING_METHOD here, while its column key is
        /// U_SchedulingMtd.
        /// </summary>
        public const string ItemSchedulingMethod = "DORBEFEN_OMOR_ITEM_SCHEDULING_METHOD_FIELD";
        public const string ItemStatus = "DORBEFEN_OMOR_ITEM_STATUS_FIELD";
        public const string ItemType = "DORBEFEN_OMOR_ITEM_TYPE_FIELD";
        public const string ItemUnitOfMeasure = "DORBEFEN_OMOR_ITEM_UNIT_OF_MEASURE_FIELD";
        public const string ItemWarehouse = "DORBEFEN_OMOR_ITEM_WAREHOUSE_FIELD";

        // Standard SAP's fields
        public const string StandardDocEntry = "DORBEFEN_OMOR_STANDARD_DOC_ENTRY_FIELD";
        /// <summary>
        /// StandardDocumentNumber breaks the full-name pattern by using DOC_NO instead of
        /// DOCUMENT_NUMBER, so these keys cannot be generated from member names.
        /// </summary>
        public const string StandardDocumentNumber = "DORBEFEN_OMOR_STANDARD_DOC_NO_FIELD";
        public const string StandardPeriod = "DORBEFEN_OMOR_STANDARD_PERIOD_FIELD";
        public const string StandardInstance = "DORBEFEN_OMOR_STANDARD_INSTANCE_FIELD";
        public const string StandardSeries = "DORBEFEN_OMOR_STANDARD_SERIES_FIELD";
        public const string StandardHandwritten = "DORBEFEN_OMOR_STANDARD_HANDWRITTEN_FIELD";
        public const string StandardCanceled = "DORBEFEN_OMOR_STANDARD_CANCELED_FIELD";
        public const string StandardObject = "DORBEFEN_OMOR_STANDARD_OBJECT_FIELD";
        public const string StandardLogInst = "DORBEFEN_OMOR_STANDARD_LOG_INST_FIELD";
        public const string StandardUserSign = "DORBEFEN_OMOR_STANDARD_USER_SIGN_FIELD";
        public const string StandardTransfered = "DORBEFEN_OMOR_STANDARD_TRANSFERED_FIELD";
        /// <summary>
        /// StandardStatus has a key here but no counterpart in the OBOM key set.
        /// </summary>
        public const string StandardStatus = "DORBEFEN_OMOR_STANDARD_STATUS_FIELD";
        public const string StandardCreateDate = "DORBEFEN_OMOR_STANDARD_CREATE_DATE_FIELD";
        public const string StandardCreateTime = "DORBEFEN_OMOR_STANDARD_CREATE_TIME_FIELD";
        public const string StandardUpdateDate = "DORBEFEN_OMOR_STANDARD_UPDATE_DATE_FIELD";
        public const string StandardUpdateTime = "DORBEFEN_OMOR_STANDARD_UPDATE_TIME_FIELD";
        public const string StandardDataSource = "DORBEFEN_OMOR_STANDARD_DATA_SOURCE_FIELD";
    }
}
