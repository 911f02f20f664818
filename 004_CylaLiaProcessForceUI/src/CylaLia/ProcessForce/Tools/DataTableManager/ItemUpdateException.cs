/*
 * Wraps a failed item update with its inner exception and the items, batches and serial number
 * tables, all passed unchanged to the base exception.
 */
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.Tools.DataTableManager
{
    internal class ItemUpdateException : DataTableManagerException
    {
        public ItemUpdateException(string message, Exception ex, DataTable items, DataTable batches, DataTable serialNumbers) : base(message, ex, items, batches, serialNumbers)
        {
        }
    }
}
