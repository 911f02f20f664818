using System.Collections.Generic;

// The action the manufacturing order screen asks the factory for (UdoFactoryClass.CreateAction) to make a pick
// receipt for production receipt from chosen operation lines: its members as the screen's handler calls them.
// No action of the API implements it yet (the factory reports it). The pick order's is in
// CreatePickOrderForProductionIssue/CreatePickOrderForProductionIssue.cs.
namespace CylaLia.ProcessForce.API.Actions.CreatePickReceiptForProductionReceipt
{
    /// <summary>What a pick receipt is made of: the order's operations' output lines.</summary>
    public enum PickOrderdReceiptType
    {
        Operations,
    }

    public interface ICreatePickReceiptForProductionReceiptInternal
    {
        void AddManufacturingOrderDocEntry(int docEntry);
        PickOrderdReceiptType ReceiptType { get; set; }
        bool OmmitHeader { get; set; }
        /// <summary>Makes the pick receipt of the co-product lines (UDOlines) and scrap lines (UDOlines2) of each order; gives its DocEntry.</summary>
        object DoAction(Dictionary<int, List<int>> UDOlines, Dictionary<int, List<int>> UDOlines2);
    }
}
