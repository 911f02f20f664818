namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemDetails
{
    internal partial class ItemDetailsForm
    {
        /// <summary>
        /// The revision line (0-based) right-clicked in the revisions matrix, for the context menu's
        /// click handler; -1 when none.
        /// </summary>
        internal static int RevisionRowNo { get; set; } = -1;
    }
}
