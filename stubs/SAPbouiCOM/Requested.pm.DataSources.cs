// Stand-in for the ERP client's UI API (SAPbouiCOM): the names under which the plant maintenance
// screens hold a form's data sources (DataSources) and its user data sources (IUserDataSources).
namespace SAPbouiCOM
{
    public interface DataSources
    {
        DBDataSources DBDataSources { get; }
        UserDataSources UserDataSources { get; }
        DataTables DataTables { get; }
    }

    public partial class DataSource : DataSources
    {
    }

    public interface IUserDataSources
    {
        UserDataSource Add(string uid, BoDataType dataType, int length);
    }

    public partial class UserDataSources : IUserDataSources
    {
    }
}
