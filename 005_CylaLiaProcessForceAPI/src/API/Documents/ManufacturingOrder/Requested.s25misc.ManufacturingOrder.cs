// The manufacturing order as its screen's matrices name its child tables, and a line added or deleted in one
// of them at the row the right click kept (the global matrix context menu handler).
namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    /// <summary>A manufacturing order bound to its screen's matrices.</summary>
    public partial interface IUIManufacturingOrder
    {
        /// <summary>The child table (its name in the object) that the screen's matrix shows.</summary>
        string GetChildName(string matrixUid);

        /// <summary>Inserts an empty line into the matrix's child table before the 1-based row.</summary>
        void AddRowInChild(string matrixUid, int row);

        /// <summary>Deletes the line of the matrix's child table at the 1-based row.</summary>
        void DeleteRowInChild(string matrixUid, int row);
    }

    public partial class ManufacturingOrder : IUIManufacturingOrder
    {
        // The matrices of the order's form XML and the tables their columns are bound to; any other name is
        // taken as the child's own name.
        public string GetChildName(string matrixUid)
        {
            switch (matrixUid)
            {
                case "Items": return items.TableName;
                case "CoProducts": return coproducts.TableName;
                case "Scraps": return scraps.TableName;
                case "Phantoms": return phantoms.TableName;
                case "SalesOrd": return salesOrders.TableName;
                case "Operation": return routingOperations.TableName;
                default: return matrixUid;
            }
        }

        public void AddRowInChild(string matrixUid, int row)
        {
            Childs[GetChildName(matrixUid)].AddRowAtPos(row - 1);
        }

        public void DeleteRowInChild(string matrixUid, int row)
        {
            Childs[GetChildName(matrixUid)].DelRowAtPos(row - 1);
        }
    }
}
