/*
 * Wraps a failed warehouse code lookup with its inner exception and the items, batches and serial
 * number tables, passed unchanged to the base.
 */
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.Tools.DataTableManager
{
    internal class WarehouseCodeRetrieveException : DataTableManagerException
    {
        public WarehouseCodeRetrieveException(string message, Exception ex, DataTable items, DataTable batches, DataTable serialNumbers) : base(message, ex, items, batches, serialNumbers)
        {
        }
    }
}
