/*
 * Wraps a failed row number lookup with its inner exception and the items, batches and serial
 * number tables, passed unchanged to the base.
 */
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.Tools.DataTableManager
{
    internal class RowNumberRetrieveException : DataTableManagerException
    {
        public RowNumberRetrieveException(string message, Exception ex, DataTable items, DataTable batches, DataTable serialNumbers) : base(message, ex, items, batches, serialNumbers)
        {
        }
    }
}
