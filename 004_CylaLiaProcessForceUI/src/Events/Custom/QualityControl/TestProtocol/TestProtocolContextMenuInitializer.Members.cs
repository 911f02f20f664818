using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    partial class TestProtocolContextMenuInitializer
    {
        // The menu manager the constructor makes and the right-click handlers use.
        private ContextMenuManager _contextMenuManager;
    }
}
