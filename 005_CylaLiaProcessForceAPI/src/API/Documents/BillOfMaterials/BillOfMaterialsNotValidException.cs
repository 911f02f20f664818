// Written from its callers in this repo: the bill of materials screen refuses to copy a phantom item's bill to a
// manufacturing order with this exception and shows its message.

using System;

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    /// <summary>The bill of materials cannot be used for what was asked; the screen shows the message.</summary>
    public class BillOfMaterialsNotValidException : Exception
    {
        public BillOfMaterialsNotValidException(string message) : base(message)
        {
        }
    }
}
