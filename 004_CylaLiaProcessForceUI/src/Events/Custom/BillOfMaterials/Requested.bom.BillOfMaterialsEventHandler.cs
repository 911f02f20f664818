// The handler's state that its pieces set and read: the form it last resized or switched the folder of,
// and the order its grids sort in.
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    partial class BillOfMaterialsEventHandler
    {
        private Form form;

        private BoGridSortType SortType;
    }
}
