/*
 * Wraps a failed recalculation with its inner exception and the items, batches and serial number
 * tables, all passed unchanged to the base.
 */
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.Tools.DataTableManager
{
    internal class RecalculationException : DataTableManagerException
    {
        public RecalculationException(string message, Exception ex, DataTable items, DataTable batches, DataTable serialNumbers) : base(message, ex, items, batches, serialNumbers)
        {
        }
    }
}
