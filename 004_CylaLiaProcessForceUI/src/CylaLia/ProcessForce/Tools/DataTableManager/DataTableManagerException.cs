/*
 * Defines the exceptions raised around a data table manager that works with items, batches and
 * serial numbers held in SAP Business One UI DataTables. The abstract base is an ordinary
 * ApplicationException with a message and inner exception, and it also keeps the three tables it
 * is given. Each concrete subclass only names the operation that failed (creating, updating or
 * deleting, or retrieving an index, item code, line number or management type) and passes all five
 * arguments on unchanged. A catch for DataTableManagerException therefore catches all of them
 * except ChooseFromListHandlerException, which derives from ApplicationException directly and
 * carries no tables.
 */
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.Tools.DataTableManager
{
    public abstract class DataTableManagerException : ApplicationException
    {
        /// <summary>
        /// Protected, so only subclasses can read it; the constructor stores whatever it is given,
        /// including null, without checking.
        /// </summary>
        protected DataTable items;

        protected DataTable batches;

        protected DataTable serialNumbers;

        /// <summary>
        /// Public, but the class is abstract, so this runs only through a subclass constructor; the
        /// message and ex go to ApplicationException, so the original failure is reachable through
        /// InnerException.
        /// </summary>
        public DataTableManagerException(string message, Exception ex, DataTable items, DataTable batches, DataTable serialNumbers) : base(message, ex)
        {
            this.items = items;
            this.batches = batches;
            this.serialNumbers = serialNumbers;
        }
    }

    /// <summary>
    /// Batch failures come as separate create, delete and update types so that a catch block can
    /// tell them apart by type instead of parsing the message.
    /// </summary>
    internal class BatchCreationException : DataTableManagerException
    {
        public BatchCreationException(string message, Exception ex, DataTable items, DataTable batches, DataTable serialNumbers) : base(message, ex, items, batches, serialNumbers) { }
    }

    internal class BatchDeleteException : DataTableManagerException
    {
        public BatchDeleteException(string message, Exception ex, DataTable items, DataTable batches, DataTable serialNumbers) : base(message, ex, items, batches, serialNumbers) { }
    }

    internal class BatchUpdateException : DataTableManagerException
    {
        public BatchUpdateException(string message, Exception ex, DataTable items, DataTable batches, DataTable serialNumbers) : base(message, ex, items, batches, serialNumbers) { }
    }

    internal class ChooseFromListHandlerException : ApplicationException
    {
        public ChooseFromListHandlerException(string message, Exception ex) : base(message, ex) { }
    }

    /// <summary>
    /// Serial number failures mirror the three batch types, one type per operation.
    /// </summary>
    internal class SerialNumberUpdateException : DataTableManagerException
    {
        public SerialNumberUpdateException(string message, Exception ex, DataTable items, DataTable batches, DataTable serialNumbers) : base(message, ex, items, batches, serialNumbers) { }
    }

    internal class SerialNumberCreationException : DataTableManagerException
    {
        public SerialNumberCreationException(string message, Exception ex, DataTable items, DataTable batches, DataTable serialNumbers) : base(message, ex, items, batches, serialNumbers) { }
    }

    internal class SerialNumberDeleteException : DataTableManagerException
    {
        public SerialNumberDeleteException(string message, Exception ex, DataTable items, DataTable batches, DataTable serialNumbers) : base(message, ex, items, batches, serialNumbers) { }
    }

    /// <summary>
    /// The four retrieval types (index, item code, line number, management type) have the same
    /// constructor shape, and only the type name tells them apart.
    /// </summary>
    internal class DataTableIndexRetrieveException : DataTableManagerException
    {
        public DataTableIndexRetrieveException(string message, Exception ex, DataTable items, DataTable batches, DataTable serialNumbers) : base(message, ex, items, batches, serialNumbers) { }
    }

    internal class ItemCodeRetrieveException : DataTableManagerException
    {
        public ItemCodeRetrieveException(string message, Exception ex, DataTable items, DataTable batches, DataTable serialNumbers) : base(message, ex, items, batches, serialNumbers) { }
    }

    internal class ItemCreationException : DataTableManagerException
    {
        public ItemCreationException(string message, Exception ex, DataTable items, DataTable batches, DataTable serialNumbers) : base(message, ex, items, batches, serialNumbers) { }
    }

    internal class InitializationException : DataTableManagerException
    {
        public InitializationException(string message, Exception ex, DataTable items, DataTable batches, DataTable serialNumbers) : base(message, ex, items, batches, serialNumbers) { }
    }

    internal class ItemDeleteException : DataTableManagerException
    {
        public ItemDeleteException(string message, Exception ex, DataTable items, DataTable batches, DataTable serialNumbers) : base(message, ex, items, batches, serialNumbers) { }
    }

    internal class LineNumberRetrieveException : DataTableManagerException
    {
        public LineNumberRetrieveException(string message, Exception ex, DataTable items, DataTable batches, DataTable serialNumbers) : base(message, ex, items, batches, serialNumbers) { }
    }

    internal class ManagementTypeRetrieveException : DataTableManagerException
    {
        public ManagementTypeRetrieveException(string message, Exception ex, DataTable items, DataTable batches, DataTable serialNumbers) : base(message, ex, items, batches, serialNumbers) { }
    }
}
