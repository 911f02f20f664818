using System.Collections.Generic;

// The actions the manufacturing order screen asks the factory for (UdoFactoryClass.CreateAction) to make a pick
// receipt for production receipt and a pick order for production issue from chosen operation lines: their members
// as the screen's handler calls them. No action of the API implements them yet (the factory reports it).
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

namespace CylaLia.ProcessForce.API.Actions.CreatePickOrderForProductionIssue
{
    public interface ICreatePickOrderForProductionIssueInternal
    {
        void AddMORDocEntry(int docEntry);
        /// <summary>Makes the pick order of the item lines of each order; gives its DocEntry.</summary>
        object DoAction(Dictionary<int, List<int>> UDOlines);
    }
}
