namespace CylaLia.ProcessForce.UI.Events.SAP.BatchSelector
{
    partial class BachSelectorEventHandler
    {
        /// <summary>
        /// The batch numbers screen that the document's Generate Batches entry opened through the
        /// client's selection window (form 42): its load hands the screen to the entry's handler.
        /// </summary>
        internal static string ParentFormUID2 = string.Empty;

        /// <summary>
        /// The value of the entry the handler adds to the screen's creation combo (234000002), which
        /// opens the client's own batch creation. Judgement: no file gives the value; "S" is used.
        /// </summary>
        internal const string StandardSAPOptionInCombo = "S";
    }
}
