/*
 * Holds the abstract base of the calendar manager exceptions, two of its subclasses, and
 * CalendarPosition, a mutable pair of a column identifier string and an int row.
 */
using System;
using SAPbouiCOM;
using SAPbobsCOM;
using CylaLia.ProcessForce.Tools.ColorConfigReader;
using CylaLia.Core.UserFields;

namespace CylaLia.ProcessForce.Tools.CalendarManager
{
	/// <summary>
	/// Abstract, so only typed subclasses can be thrown; it adds a DataTable to the usual message
	/// and inner exception.
	/// </summary>
	public abstract class CalendarManagerException : ApplicationException
    {
        /// <summary>
        /// Kept only in this private field; the class exposes no accessor, so subclasses and catch
        /// sites cannot read it back.
        /// </summary>
        private DataTable dataTable;

        public CalendarManagerException(string message, Exception ex, DataTable dataTable) : base(message, ex)
        {
            this.dataTable = dataTable;
        }
    }

    class CalendarLayoutException : CalendarManagerException
    {
        public CalendarLayoutException(string message, Exception ex, DataTable dataTable) : base(message, ex, dataTable)
        {

        }
    }

    class CalendarDataException : CalendarManagerException
    {
        public CalendarDataException(string message, Exception ex, DataTable dataTable) : base(message, ex, dataTable)
        {

        }
    }

    /// <summary>
    /// Both parts stay writable after construction through their setters.
    /// </summary>
    class CalendarPosition
    {
        private string column;
        private int row;

        public CalendarPosition(string column, int row)
        {
            this.column = column;
            this.row = row;
        }

        public string Column
        {
            set
            {
                column = value;
            }

            get
            {
                return column;
            }
        }

        public int Row
        {
            set
            {
                row = value;
            }

            get
            {
                return row;
            }
        }
    }

}
