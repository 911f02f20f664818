using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials
{
    /// <summary>A saved costed bill of materials (UDO DORBEFEN_OCBM, lines DORBEFEN_CBM1): the costs of an
    /// item's revision in a cost category, as calculated, with the tree of its lines.</summary>
    public interface ICostedBillOfMaterials : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        int DocEntry { get; set; }
        ICostedBillOfMaterialsLines Lines { get; }
    }

    /// <summary>The lines of a saved costed bill of materials (table DORBEFEN_CBM1); as a collection, the current line.</summary>
    public interface ICostedBillOfMaterialsLines : IUDOChildBean, IEnumerable<ICostedBillOfMaterialsLines>
    {
    }
}
