namespace CylaLia.ProcessForce.API.Documents.Inventory.Substitute
{
    public partial interface ISubstituteRevision
    {
        /// <summary>The substitute item's name as the screen shows it next to its code (not stored).</summary>
        string SItemName { get; set; }
    }

    public partial class SubstituteRevision
    {
        // Not stored, and nothing reads it back: the screen sets it beside the line's item code.
        public string SItemName { get; set; }
    }
}
