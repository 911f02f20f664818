// Stand-in for the ERP client's UI API (SAPbouiCOM): the interface of a form's user data sources
// (the substitute data handler adds one through it).

namespace SAPbouiCOM
{
    public interface IUserDataSources
    {
        UserDataSource Add(string UID, BoDataType DataType, int Length = 0);
    }

    public partial class UserDataSources : IUserDataSources
    {
    }
}
