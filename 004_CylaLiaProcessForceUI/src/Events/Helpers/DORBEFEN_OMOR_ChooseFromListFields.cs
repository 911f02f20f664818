/*
 * Choose-from-list column keys for the OMOR form: fourteen U_-prefixed item columns and seventeen
 * standard fields keyed by the strings "0" to "16". The numbering is per class; StandardDocEntry
 * is "0" here but "2" in DORBEFEN_OBOM_ChooseFromListFields, so standard keys cannot be shared
 * between the two forms.
 */
namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    public static class DORBEFEN_OMOR_ChooseFromListFields
    {
        // Item fields
        public const string ItemCode = "U_ItemCode";
        /// <summary>
        /// Several columns are abbreviated and differ from their member names, such as
        /// ItemPlannedQuantity to U_PlannedQty and ItemSchedulingMethod to U_SchedulingMtd.
        /// </summary>
        public const string ItemDescription = "U_Description";
        public const string ItemPlannedQuantity = "U_PlannedQty";
        public const string ItemActualQuantity = "U_ActualQty";
        public const string ItemPlannedStartDate = "U_PlannedStartDate";
        public const string ItemPlannedEndDate = "U_PlannedEndDate";
        public const string ItemPriority = "U_Priority";
        public const string ItemRevision = "U_Revision";
        public const string ItemRequiredDate = "U_RequiredDate";
        public const string ItemSchedulingMethod = "U_SchedulingMtd";
        public const string ItemStatus = "U_Status";
        public const string ItemType = "U_Type";
        public const string ItemUnitOfMeasure = "U_InventoryUoM";
        public const string ItemWarehouse = "U_Warehouse";

        // Standard SAP's fields
        public const string StandardDocEntry = "0";
        /// <summary>
        /// StandardDocEntry, declared just above, is "0", and each following member adds one, up to
        /// StandardDataSource at "16".
        /// </summary>
        public const string StandardDocumentNumber = "1";
        public const string StandardPeriod = "2";
        public const string StandardInstance = "3";
        public const string StandardSeries = "4";
        public const string StandardHandwritten = "5";
        public const string StandardCanceled = "6";
        public const string StandardObject = "7";
        public const string StandardLogInst = "8";
        public const string StandardUserSign = "9";
        public const string StandardTransfered = "10";
        public const string StandardStatus = "11";
        public const string StandardCreateDate = "12";
        public const string StandardCreateTime = "13";
        public const string StandardUpdateDate = "14";
        public const string StandardUpdateTime = "15";
        public const string StandardDataSource = "16";
    }
}
