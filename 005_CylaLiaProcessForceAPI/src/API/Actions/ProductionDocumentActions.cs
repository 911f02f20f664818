// The actions the manufacturing order screen's right click asks the factory for (UdoFactoryClass.CreateAction:
// ActionType.CreateReceiptDocument, CreatePickOrder) to make a pick receipt from production or a pick order for
// production of whole orders, their members as its handler calls them. CreatePickReceipt and
// CreatePickOrderForProductionIssue implement them.

namespace CylaLia.ProcessForce.API.Actions.CreatePickReceiptForProductionReceipt
{
    public interface ICreatePickReceiptForProductionReceipt
    {
        void AddManufacturingOrderDocEntry(int docEntry);
        PickOrderdReceiptType ReceiptType { get; set; }
        /// <summary>Adds the pick receipt of the orders' lines of ReceiptType; gives its DocEntry.</summary>
        bool DoAction(out object newDocEntry);
    }

    public partial class CreatePickReceipt
    {
        public bool DoAction(out object newDocEntry)
        {
            newDocEntry = DoAction(null, null);
            return true;
        }
    }
}

namespace CylaLia.ProcessForce.API.Actions.CreatePickOrderForProductionIssue
{
    public interface ICreatePickOrderForProductionIssue
    {
        bool Rework { get; set; }
        void AddMORDocEntry(int docEntry);
        /// <summary>Adds the pick order of the orders' manually issued item lines; gives its DocEntry.</summary>
        bool DoAction(out object newDocEntry);
    }

    public partial class CreatePickOrderForProductionIssue
    {
        public bool DoAction(out object newDocEntry)
        {
            newDocEntry = DoAction(null);
            return true;
        }
    }
}
