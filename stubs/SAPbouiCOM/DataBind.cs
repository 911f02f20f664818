// Stand-in for the ERP client's UI API (SAPbouiCOM): the interface of a control's data binding, as the
// screens cast a DataBind to it.

namespace SAPbouiCOM
{
    public interface IDataBind
    {
        void SetBound(bool Bound, string TableName = "", string Alias = "");
    }

    public partial class DataBind : IDataBind
    {
    }
}
