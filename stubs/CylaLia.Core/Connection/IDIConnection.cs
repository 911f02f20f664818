// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// the DI side of the connection, as callers reach it ((IDIConnection)ConnectionHolder.UIDIConnection).GetCompany().

namespace CylaLia.Core.Connection
{
    public partial interface IDIConnection
    {
        SAPbobsCOM.Company GetCompany();
    }

    public partial interface IUIDIConnection
    {
        SAPbobsCOM.Company GetCompany();
    }

    public partial class UIDIConnection : IDIConnection
    {
        public SAPbobsCOM.Company GetCompany()
        {
            return Company;
        }
    }
}
