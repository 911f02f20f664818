// Stand-in for the ERP client's UI API (SAPbouiCOM): the data sources of a form under the other name
// the add-on's code declares them with (DataSources dataSources = form.DataSources).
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
