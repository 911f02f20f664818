using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Synchronization
{
    /// <summary>
    /// Copies the manufacturing orders into the client's production orders (menu DORBEFEN_SyncMor). The series
    /// configuration pairs their series, and 001 gives the production order lines an item type field; no file says
    /// which orders, lines and statuses go over, or how: it refuses with an error.
    /// </summary>
    public static class ProductionOrderSynchronizer
    {
        public static Result Synchronize(string token = "")
        {
            var result = new Result();
            result.Add(new Error("What the production order synchronization copies is described in no file of the repository."));
            return result;
        }
    }
}
