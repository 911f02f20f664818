// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// Code of a new row of a user table whose rows are keyed by Code (the callers add the row through
// the table's general service with the Code it hands out).

using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.Core.DI.Tools
{
    public class CodeGenerator
    {
        private readonly string tableName;

        /// <summary>The user table by its name without the leading "@" (e.g. "DORBEFEN_OUST").</summary>
        public CodeGenerator(string tableName)
        {
            this.tableName = tableName.TrimStart('@');
        }

        /// <summary>The next free numeric Code of the table: one past the highest Code made of digits (1 for none).</summary>
        public string GenerateCode(string token = "")
        {
            long max = 0;
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"Code\" FROM \"@" + tableName + "\"");
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    long code;
                    string value = Convert.ToString(rs.Fields.Item("Code").Value);
                    if (long.TryParse(value, out code) && code > max)
                        max = code;
                    rs.MoveNext();
                }
            }
            return (max + 1).ToString();
        }
    }
}
