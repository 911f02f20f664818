/*
 * Context menu entry shapes: separator, text string or submenu; Separator is the zero default.
 */
namespace CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu
{
    public enum ContextMenuType
    {
        Separator,
        String,
        SubMenu
    }
}
