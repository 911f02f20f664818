// Stand-in for the ERP client's UI API (SAPbouiCOM): the names under which the plant maintenance
// screens hold a form's data sources (DataSources).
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
}
