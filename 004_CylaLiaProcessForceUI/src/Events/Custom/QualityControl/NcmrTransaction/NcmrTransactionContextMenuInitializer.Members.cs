using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    partial class NcmrTransactionContextMenuInitializer
    {
        // The menu manager the constructor builds once and every right-click on the form type uses.
        private ContextMenuManager _contextMenuManager;
    }
}
