// Replacement of the maker's framework (CylaLia.Core), written from its callers: the error of a query
// the database refused (CTRecordset throws it with the database's message), which the batch
// generation of a document's lines catches to name the failing item.

using System;

namespace CylaLia.Core.Exceptions
{
    public class SQLQueryException : Exception
    {
        public SQLQueryException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
