/*
 * Gathers column names into a private list; the matrix id passed to the constructor is not stored.
 */
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal class ColumnFilter
    {
        private List<string> columnFilters;

        public ColumnFilter(string matrixID)
        {
            columnFilters = new List<string>();
        }

        /// <summary>
        /// Names are appended in call order, and duplicates or null are kept as given.
        /// </summary>
        public void AddColumFilter(string columnName)
        {
            try
            {
                columnFilters.Add(columnName);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
