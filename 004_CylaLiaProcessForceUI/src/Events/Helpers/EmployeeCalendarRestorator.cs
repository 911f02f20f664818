/*
 * Finds employees that have no employee calendar and creates a calendar for each. The constructor
 * queries the employee table for every employee ID and the calendar table for every employee ID
 * already linked to a calendar, storing both as lists. Restore subtracts the second list from the
 * first, adds one calendar document per remaining ID and reports progress on the status bar. The
 * lists are loaded only in the constructor, so calling Restore again on the same instance works
 * from the same snapshot.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal class EmployeeCalendarRestorator
    {
        /// <summary>
        /// Employee IDs read from OHEM; stays empty when the query returns no rows.
        /// </summary>
        private List<int> _employees;
        /// <summary>
        /// Employee IDs already referenced by a calendar row.
        /// </summary>
        private List<int> _employeeCalendars;

        public EmployeeCalendarRestorator()
        {
            _employees = new List<int>();
            _employeeCalendars = new List<int>();
            InitializeEmployees();
            InitializeEmployeeCalendars();
        }

        /// <summary>
        /// Reads the ID column row by row, advancing with MoveNext; the using block disposes the
        /// record set, and any failure is rethrown with a prefixed message, keeping the original
        /// exception as the inner exception.
        /// </summary>
        private void InitializeEmployees()
        {
            try
            {
                var queryManager = new QueryManager();
                queryManager.SimpleTableName = "OHEM";
                queryManager.SetSimpleResultFields(new string[] { "empID" });
                using (var recordSet = queryManager.ExecuteSimpleParameters(""))
                {
                    int recordCount = recordSet.RecordCount;
                    if (recordCount == 0)
                    {
                        return;
                    }
                    for (int i = 0; i < recordCount; ++i)
                    {
                        _employees.Add(
                            recordSet.Fields.Item("empID").Value
                        );
                        recordSet.MoveNext();
                    }
                }
            }
            catch (Exception exception)
            {
                throw new Exception(
                    String.Format(
                        "Employees initialization failure: {0}",
                        exception.Message
                    ),
                    exception
                );
            }
        }

        /// <summary>
        /// Follows the same pattern as InitializeEmployees, but reads the calendar table's employee
        /// column.
        /// </summary>
        private void InitializeEmployeeCalendars()
        {
            try
            {
                var queryManager = new QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_OECL";
                queryManager.SetSimpleResultFields(new string[] { "U_EmployeeId" });
                using (var recordSet = queryManager.ExecuteSimpleParameters(""))
                {
                    int recordCount = recordSet.RecordCount;
                    if (recordCount == 0)
                    {
                        return;
                    }
                    for (int i = 0; i < recordCount; ++i)
                    {
                        _employeeCalendars.Add(
                            recordSet.Fields.Item("U_EmployeeId").Value
                        );
                        recordSet.MoveNext();
                    }
                }
            }
            catch (Exception exception)
            {
                throw new Exception(
                    String.Format(
                        "Employee calendars initialization failure: {0}",
                        exception.Message
                    ),
                    exception
                );
            }
        }

        /// <summary>
        /// Works on a copy, so _employees stays unchanged; Remove deletes only the first matching
        /// entry for each calendar ID.
        /// </summary>
        List<int> GetEmployeesToRestore()
        {
            var employeesToRestore = new List<int>(_employees);
            foreach (var employeeCalendar in _employeeCalendars)
            {
                if (employeesToRestore.Contains(employeeCalendar))
                {
                    employeesToRestore.Remove(employeeCalendar);
                }
            }
            return employeesToRestore;
        }

        /// <summary>
        /// Metoda umożliwia przywrócenie domyślnych kalendarzy pracowników
        /// </summary>
        /// <remarks>
        /// Metoda znajduje pracowników, którzy nie posiadają kalendarzy i dla każdego z nich dodaje domyślny kalendarz pracownika.
        /// </remarks>
        [Log]
        public void Restore()
        {
            try
            {
                var employeesToRestore = GetEmployeesToRestore();
                if (employeesToRestore.Count > 0)
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarRestore_RestoreStarted");
                    foreach (int employee in employeesToRestore)
                    {
                        // Each missing employee gets its own new document, and only U_EmployeeId
                        // is set before Add.
                        var employeeCalendar = (IEmployeeCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar);
                        employeeCalendar.U_EmployeeId = employee;
                        // A return value of 0 from Add counts as success; any other value shows an
                        // error, and the loop continues with the next employee instead of
                        // stopping.
                        if (employeeCalendar.Add() == 0)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarRestore_Restoring", employee);
                        }
                        else
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_EmployeeCalendarRestore_RestoringFailure", employee);
                        }
                    }
                    // The count covers every employee attempted, including those whose Add failed.
                    StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarRestore_RestoreCompleted", employeesToRestore.Count);
                }
                else
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarRestore_RestoreIsNotNeeded");
                }
            }
            catch (Exception exception)
            {
                // Exceptions from the factory or from Add are rethrown with a prefix, and the
                // original is kept as the inner exception.
                throw new Exception(
                    String.Format(
                        "Employees calendars restoration failure: {0}",
                        exception.Message
                    ),
                    exception
                );
            }
        }
    }
}
