// Replacement of the maker's framework (CylaLia.Core), written from its callers: the UI and DI
// connection the add-on hands to the framework at start.
namespace CylaLia.Core.Connection
{
    public partial interface IUIDIConnection
    {
        SAPbobsCOM.Company Company { get; }
        SAPbouiCOM.Application Application { get; }
        DatabaseType DbType { get; }
        void ReconnectDI();
    }

    public partial class UIDIConnection : IUIDIConnection
    {
        public UIDIConnection(SAPbouiCOM.Application application, SAPbobsCOM.Company company)
        {
            Application = application;
            Company = company;
        }

        public SAPbobsCOM.Company Company { get; private set; }

        public SAPbouiCOM.Application Application { get; private set; }

        public DatabaseType DbType
        {
            get
            {
                return Company != null && Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB
                    ? DatabaseType.HANA : DatabaseType.MSSQL;
            }
        }

        /// <summary>Connects the DI company again when it has lost its connection.</summary>
        public void ReconnectDI()
        {
            if (Company != null && !Company.Connected)
                Company.Connect();
        }
    }
}
