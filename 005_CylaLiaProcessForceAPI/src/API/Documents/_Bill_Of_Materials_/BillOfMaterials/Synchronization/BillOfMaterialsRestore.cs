using System;

namespace CylaLia.ProcessForce.API.Documents._Bill_Of_Materials_.BillOfMaterials.Synchronization
{
    /// <summary>
    /// Restores every bill of materials (menu DORBEFEN_RestBOMD). No file says what is restored, from what: the
    /// add-on's bills from the client's, the client's from the add-on's, or the bills' own data; it refuses.
    /// </summary>
    public static class BillOfMaterialsRestore
    {
        public static void RestoreAllBoms(string token = "")
        {
            throw new NotSupportedException("What restoring all bills of materials does is described in no file of the repository.");
        }
    }
}
