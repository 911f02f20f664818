/*
 * Declares the availability-specific exceptions of the calendar manager. Each one subclasses
 * CalendarManagerException and only passes its message, inner exception and DataTable to the base
 * constructor, which keeps the table. Catch sites can tell by type which step failed (layout, date
 * retrieval, position calculation, day selection, next or previous month data, or initialization),
 * while the underlying cause travels as the inner exception.
 */
using System;
using SAPbouiCOM;
using SAPbobsCOM;
using CylaLia.ProcessForce.Tools.ColorConfigReader;
using CylaLia.Core.UserFields;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Backends.Json;


namespace CylaLia.ProcessForce.Tools.CalendarManager
{
    class AvailabilityLayoutException : CalendarManagerException
    {
        public AvailabilityLayoutException(string message, Exception ex, DataTable dataTable) : base(message, ex, dataTable)
        { }
    }

    class DateRetrievingException : CalendarManagerException
    {
        public DateRetrievingException(string message, Exception ex, DataTable dataTable) : base(message, ex, dataTable)
        {

        }
    }

    class PositionCalculationException : CalendarManagerException
    {
        public PositionCalculationException(string message, Exception ex, DataTable dataTable) : base(message, ex, dataTable)
        { }
    }

    class DaySelectionException : CalendarManagerException
    {
        public DaySelectionException(string message, Exception ex, DataTable dataTable) : base(message, ex, dataTable)
        { }
    }

    class NextMonthDataException : CalendarManagerException
    {
        public NextMonthDataException(string message, Exception ex, DataTable dataTable) : base(message, ex, dataTable)
        { }
    }

    class PreviousMonthDataException : CalendarManagerException
    {
        public PreviousMonthDataException(string message, Exception ex, DataTable dataTable) : base(message, ex, dataTable)
        { }
    }

    /// <summary>
    /// A class of the same name with a two-argument constructor exists in the ColorConfigReader
    /// namespace; code inside that namespace resolves to that one, not to this one.
    /// </summary>
    class InitializationException : CalendarManagerException
    {
        public InitializationException(string message, Exception ex, DataTable dataTable) : base(message, ex, dataTable)
        { }
    }

}
