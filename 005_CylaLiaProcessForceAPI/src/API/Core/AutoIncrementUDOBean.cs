using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>
    /// Base of the objects over a table without an object of its own (no-object, auto-increment):
    /// such a table has no UDO to save through, so Add writes a new row straight into the table,
    /// its Code given by the table's own counter. The object keeps its values after Add, so a
    /// caller can change a few and add again.
    /// </summary>
    public abstract class AutoIncrementUDOBean : UDOBean
    {
        protected AutoIncrementUDOBean(string token) : base(token)
        {
        }

        public override int Add()
        {
            try
            {
                ErrorDescription = null;
                // An empty value is left out (the column stays empty, as the client stores an empty
                // user field), so that a number column read empty from the form is not written as text.
                List<FieldInformation> fields = FieldDictionary.GetFieldInformations
                    .Where(p => p.DatabasePropertyName != "Code" && !p.IsDisplay && p.Value != null && !(p.Value is string && ((string)p.Value).Length == 0))
                    .ToList();
                string columns = string.Join(", ", fields.Select(p => "\"" + p.DatabasePropertyName + "\""));
                string values = string.Join(", ", fields.Select((p, i) => "@p" + i));
                using (var rs = new CTRecordset(Token))
                {
                    rs.DoQuery(fields.Count == 0
                            ? "INSERT INTO \"@" + TableName + "\" DEFAULT VALUES"
                            : "INSERT INTO \"@" + TableName + "\" (" + columns + ") VALUES (" + values + ")",
                        fields.Select(p => FieldValueConverter.ToDatabase(p.Value)).ToArray());
                }
                return 0;
            }
            catch (System.Exception exception)
            {
                ErrorDescription = exception.Message;
                return -1;
            }
        }
    }
}
