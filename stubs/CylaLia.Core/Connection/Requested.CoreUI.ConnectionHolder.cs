// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Requested from the DI side's owner: the client the add-on is attached to.
namespace CylaLia.Core.Connection
{
    public static partial class ConnectionHolder
    {
        public static SAPbouiCOM.Application Application { get; set; }
    }
}
