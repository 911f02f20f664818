/*
 * Keeps one shared document entry and form UID in static fields, so one piece of code can store
 * them and another read them later. Each value stays until it is overwritten or reset to empty.
 */
namespace CylaLia.ProcessForce.UI.Events.Helpers {
    public static class ManufacturingOrderFormDataTransferer {
        /// <summary>
        /// Static state is shared by every caller in the process; an empty string is the value
        /// after a reset.
        /// </summary>
        private static string docEntry = string.Empty;
        private static string formUid = string.Empty;

        public static void SetDocEntryValue(string value) => docEntry = value;
        public static void SetFormUidValue(string value) => formUid = value;

        public static string GetDocEntryValue() => docEntry;
        public static string GetFormUidValue() => formUid;

        public static void CleanDocEntryValue() => docEntry = string.Empty;
        public static void CleanFormUidValue() => formUid = string.Empty;
    }
}
