using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    partial class TestProtocolEventHandler
    {
        // The sort order of the next column-title sort of the test properties and item properties
        // matrices, which the constructor sets ascending and the title double click passes by ref
        // to FormTools.SortMatriOrGrid.
        private BoGridSortType TestPropertiesSortType;
        private BoGridSortType ItemPropertiesSortType;
    }
}
