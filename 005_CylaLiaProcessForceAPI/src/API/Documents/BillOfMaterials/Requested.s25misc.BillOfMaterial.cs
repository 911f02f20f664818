// A line added or deleted in one of the bill's child tables at the row the screen's right click kept (the
// matrix's add-row and delete-row entries of the global matrix context menu handler); the bill's remarks (header
// field Remarks of 001's bill of materials table), which its substitutes entry copies.
namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    public partial interface IBillOfMaterial
    {
        string U_Remarks { get; set; }
    }

    public partial interface IUIBillOfMaterial
    {
        /// <summary>Inserts an empty line into the child (by its name, e.g. "Items") before the 1-based row.</summary>
        void AddRowInChild(string childName, int row);

        /// <summary>Deletes the child's line at the 1-based row.</summary>
        void DeleteRowInChild(string childName, int row);
    }

    public partial class BillOfMaterial
    {
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        // The row is the matrix's (1-based), as the built matrix context menu manager reads it.
        public void AddRowInChild(string childName, int row)
        {
            Childs[childName].AddRowAtPos(row - 1);
        }

        public void DeleteRowInChild(string childName, int row)
        {
            Childs[childName].DelRowAtPos(row - 1);
        }
    }
}
