using System;

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    /// <summary>The bill of materials' item is already a line of one of its parent bills of materials (a loop); the bill of materials screen refuses the add or update with the message.</summary>
    public class ItemCodeAlreadyUsedInParentBillOfMaterialsExcpetion : Exception
    {
        public ItemCodeAlreadyUsedInParentBillOfMaterialsExcpetion(string message) : base(message)
        {
        }
    }
}
