// Stand-in for the ERP client's UI API (SAPbouiCOM): the interface of a form's items.
namespace SAPbouiCOM
{
    public partial interface IItems
    {
        int Count { get; }
        Item Item(object name);
    }

    public partial class Items : IItems
    {
    }
}
