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
