/*
 * Context menu entry kinds, static or dynamic; Static is the zero default.
 */
namespace CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu
{
    public enum ContextMenuItemType
    {
        Static,
        Dynamic
    }
}
