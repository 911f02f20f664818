namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>
    /// The rows of one child table of a UDO. The row properties of the collection read and write
    /// the current line.
    /// </summary>
    public partial interface IUDOChildBean
    {
        int Count { get; }
        void SetCurrentLine(int row);
        int Add();
        void AddRowAtPos(int position);
        int DelRowAtPos(int position);
        UDFItems UDFItems { get; }
        bool DS_IsRowFilled { get; }
        bool IsRowFilled();
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    public partial interface IUDOChildBean
    {
        ChildBeans CurrentChild { get; }
    }
}
