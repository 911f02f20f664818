using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
    partial class SupplierScoreCardEventHandler
    {
        // The form's default size, read from its XML file when the form loads.
        private RectangleResizer resizer;
    }
}
