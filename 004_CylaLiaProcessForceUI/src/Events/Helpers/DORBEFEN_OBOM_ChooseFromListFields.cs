/*
 * Choose-from-list column keys for the OBOM form: item fields are U_-prefixed column names and
 * standard fields are numeric strings. Members match by name with
 * DORBEFEN_OBOM_ChooseFromListTranslationIDs.
 */
namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    public static class DORBEFEN_OBOM_ChooseFromListFields
    {
        // Item fields
        public const string ItemCode = "U_ItemCode";
        /// <summary>
        /// Column names do not follow member names; for example, ItemUnitOfMeasure maps to
        /// U_InventoryUoM.
        /// </summary>
        public const string ItemDescription = "U_Description";
        public const string ItemRevision = "U_Revision";
        public const string ItemFactor = "U_Factor";
        public const string ItemQuantity = "U_Quantity";
        public const string ItemUnitOfMeasure = "U_InventoryUoM";

        // Standard SAP's fields
        public const string StandardCode = "0";
        /// <summary>
        /// Standard keys are the consecutive strings "0" to "12", starting with StandardCode,
        /// declared just above, at "0".
        /// </summary>
        public const string StandardName = "1";
        public const string StandardDocEntry = "2";
        public const string StandardCanceled = "3";
        public const string StandardObject = "4";
        public const string StandardLogInst = "5";
        public const string StandardUserSign = "6";
        public const string StandardTransfered = "7";
        public const string StandardCreateDate = "8";
        public const string StandardCreateTime = "9";
        public const string StandardUpdateDate = "10";
        public const string StandardUpdateTime = "11";
        public const string StandardDataSource = "12";
    }
}
