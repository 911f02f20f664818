// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: ending
// the transaction with the option alone (the close manufacturing orders screen rolls back so).
using SAPbobsCOM;

namespace CylaLia.Core.Connection
{
    public static partial class ConnectionHolder
    {
        public static void EndTransaction(BoWfTransOpt option)
        {
            EndTransaction(string.Empty, option);
        }
    }
}
