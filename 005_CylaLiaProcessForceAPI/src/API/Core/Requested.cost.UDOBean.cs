using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class UDOBean
    {
        /// <summary>Writes to the form only the parts named: "header" (the header record) and child tables
        /// by their names or by the matrices that show them (as LoadFromForm reads them); the other data
        /// sources of the form stay as they are.</summary>
        public void LoadToForm(Form form, params string[] parts)
        {
            foreach (string part in parts)
            {
                if (string.Equals(part, "header", StringComparison.OrdinalIgnoreCase))
                {
                    DBDataSource header = Source(form, TableName);
                    if (header == null)
                    {
                        continue;
                    }
                    if (header.Size == 0)
                    {
                        header.InsertRecord(0);
                    }
                    WriteRecord(header, header.Offset, FieldDictionary);
                }
                else
                {
                    WriteChild(form, Child(childs.ContainsKey(part) ? part : MatrixTable(form, part)));
                }
            }
        }
    }

    /// <summary>A formula of a line could not be worked out: names the matrix (FieldName) and the 0-based
    /// line (Row) so that the screen can put the cursor on it.</summary>
    public class UDOFormulaException : UDOException
    {
        public UDOFormulaException(string message, string fieldName, int row) : base(message)
        {
            FieldName = fieldName;
            Row = row;
        }

        public string FieldName { get; private set; }

        public int Row { get; private set; }
    }
}
