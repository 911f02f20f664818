using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.PickReceipt;

// The action the manufacturing order screen asks the factory for (UdoFactoryClass.CreateAction) to make a pick
// receipt for production receipt from chosen operation lines: its members as the screen's handler calls them.
// CreatePickReceiptForProductionReceipt/CreatePickReceipt.cs implements it; the pick order's is in
// CreatePickOrderForProductionIssue/CreatePickOrderForProductionIssue.cs.
namespace CylaLia.ProcessForce.API.Actions.CreatePickReceiptForProductionReceipt
{
    /// <summary>What a pick receipt is made of: the order's operations' output lines.</summary>
    public enum PickOrderdReceiptType
    {
        Operations,
        /// <summary>All the order's receipt lines (the pick receipt screen's copy from orders, MOR_ALL).</summary>
        All,
        /// <summary>The co-product lines (MOR_CP).</summary>
        MaterialIssueOrAdjustmentCoProduct,
        /// <summary>The scrap lines (MOR_SC).</summary>
        MaterialIssueOrAdjustmentScrap,
        /// <summary>The order's product where no pick receipt bases on it yet (MOR_FG).</summary>
        MaterialIssueOrAdjustmentHasNoBasesInPickReceipt,
        // The order screen's right-click names: its scrap and co-product receipts, and the receipt of
        // everything the order makes (a judgement: "others" beside the operations' lines, the receipt "all").
        Scrap = MaterialIssueOrAdjustmentScrap,
        CoProduct = MaterialIssueOrAdjustmentCoProduct,
        ProductionReceiptOthers = All,
    }

    public interface ICreatePickReceiptForProductionReceiptInternal
    {
        void AddManufacturingOrderDocEntry(int docEntry);
        PickOrderdReceiptType ReceiptType { get; set; }
        bool OmmitHeader { get; set; }
        /// <summary>Makes the pick receipt of the co-product lines (UDOlines) and scrap lines (UDOlines2) of each order; gives its DocEntry.</summary>
        object DoAction(Dictionary<int, List<int>> UDOlines, Dictionary<int, List<int>> UDOlines2);
        /// <summary>Adds the lines of the orders (of ReceiptType) to the pick receipt on the screen (the pick receipt screen's copy from).</summary>
        void DoAction(ref IPickReceipt udo);
        /// <summary>As DoAction(ref udo), of the chosen operations' lines (UDOlines: not scrap; UDOlines2: scrap) of each order.</summary>
        void DoAction(ref IPickReceipt udo, Dictionary<int, List<int>> UDOlines, Dictionary<int, List<int>> UDOlines2);
    }
}
