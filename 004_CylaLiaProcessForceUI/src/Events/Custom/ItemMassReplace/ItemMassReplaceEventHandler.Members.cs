namespace CylaLia.ProcessForce.UI.Events.Custom.ItemMassReplace
{
    partial class ItemMassReplaceEventHandler
    {
        // Set when an item is picked in the original / new item's choose-from-list: the revision
        // picked next in the data selector belongs to that item.
        private bool originalItemCodeChanging;
        private bool newItemCodeChanging;
    }
}
