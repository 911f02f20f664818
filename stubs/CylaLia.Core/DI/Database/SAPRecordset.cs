// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// record set the screens name SAPRecordset (made with a token, read by fields, handed between
// screens through FormDataHolder); it reads the company database as CTRecordset does.

using System;
using System.Data;
using System.Linq;

namespace CylaLia.Core.DI.Database
{
    public partial class SAPRecordset : CTRecordset
    {
        public SAPRecordset(string token = "") : base(token)
        {
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers: the DI API's
// record set behind the framework's record set (its rows as the DI API reads them, e.g. as XML).
namespace CylaLia.Core.DI.Database
{
    public partial class SAPRecordset
    {
        /// <summary>The DI record set of the rows the last query read.</summary>
        public global::SAPbobsCOM.Recordset origRec
        {
            get
            {
                DataTable rows = Rows;
                return global::SAPbobsCOM.Recordset.FromRows(
                    rows.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray(),
                    rows.Columns.Cast<DataColumn>().Select(c => c.DataType).ToArray(),
                    rows.Rows.Cast<DataRow>().Select(r => r.ItemArray));
            }
        }
    }

    public partial class CTRecordset
    {
        /// <summary>The rows the last query read.</summary>
        internal DataTable Rows => table;
    }
}
