using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    internal partial class BillOfMaterialsTechnologyContextMenuInitializer
    {
        private ContextMenuManager _contextMenuManager;

        /// <summary>The entry that opens the routing operation's relations (the routing screen's entry of the same name).</summary>
        private const string OpenOperationRelations = "DORBEFEN_OpenOperationRelations";
    }
}
