// The bill of materials the data handler reads from the form before an add, update or delete and
// finishes after it; the pane levels of the screen's matrices (as its folders switch to them).

using CylaLia.ProcessForce.API.Documents.BillOfMaterials;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    partial class BillOfMaterialsDataEventHandler
    {
        private IBillOfMaterial bomUDO;
    }

    internal enum BoomMatrixPanes
    {
        CoProducts = 2,
        Phantoms = 3,
        Items = 4,
        Scraps = 7
    }
}
