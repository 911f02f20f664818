using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    partial class QualityControlTestEventHandler
    {
        // The sort direction of the test properties and item properties matrices: both start
        // ascending (constructor) and each sort of the matrix turns its own.
        private BoGridSortType TestPropertiesSortType;
        private BoGridSortType ItemPropertiesSortType;
    }
}

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    partial class QualityControlTestEventHandler
    {
        // Set while the display button opens an attachment, so the attachment matrix takes the
        // click it raises; other clicks on that matrix are stopped.
        private bool isDisplayAttachment;
    }
}

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    partial class QualityControlTestEventHandler
    {
        // Set by the validate-before handler (QualityControlTestEventHandler.ItemEvents) and read by its
        // validate-after handler for the same event.
        private bool itemChanged;
    }
}
