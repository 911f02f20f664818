/*
 * Scope of a pick item update: batches only, serials only, none, or all.
 */
namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal enum UpdatePickItemsType
    {
        BatchesOnly,
        SerialsOnly,
        None,
        All
    }
}
