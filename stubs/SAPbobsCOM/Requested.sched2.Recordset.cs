// Stand-in for the ERP's DI API (SAPbobsCOM): a record set holding rows read elsewhere (the
// framework's record set hands its rows over as the DI record set they came from).
using System;
using System.Collections.Generic;

namespace SAPbobsCOM
{
    public partial class Recordset
    {
        /// <summary>A record set of the given columns and rows (values as the DI API gives them).</summary>
        internal static Recordset FromRows(string[] columnNames, Type[] columnTypes, IEnumerable<object[]> values)
        {
            var recordset = new Recordset(null) { names = columnNames, types = columnTypes };
            foreach (object[] row in values)
            {
                var converted = new object[row.Length];
                for (int i = 0; i < row.Length; i++)
                {
                    converted[i] = Convert(row[i] is DBNull ? null : row[i], columnTypes[i]);
                }
                recordset.rows.Add(converted);
            }
            return recordset;
        }
    }
}
