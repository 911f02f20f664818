/*
 * Gives the costed bill of materials context menu initializer its context menu manager field.
 */
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedBillOfMaterials
{
    internal partial class CostedBillOfMaterialsContextMenuInitializer
    {
        private ContextMenuManager _contextMenuManager;
    }
}
