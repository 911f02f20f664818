using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>
    /// Builds the field dictionary of a bean's row: the fields its class declares as properties
    /// (U_ fields and the object's own columns such as Code, DocEntry or LineId) and the user
    /// fields the company has on the table (CUFD).
    /// </summary>
    internal static partial class BeanFields
    {
        private static readonly HashSet<string> SystemFields = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Code", "Name", "DocEntry", "DocNum", "LineId", "VisOrder", "Object", "LogInst", "UserSign",
            "CreateDate", "CreateTime", "UpdateDate", "UpdateTime", "Canceled", "Status", "Series", "Period",
            "Instance", "Handwrtten", "Transfered", "Remark", "RequestStatus", "Creator", "DataSource"
        };

        public static List<PropertyInfo> Declared(Type beanType)
        {
            return beanType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0 && IsField(p))
                .GroupBy(p => p.Name)
                .Select(g => g.First())
                .ToList();
        }

        private static bool IsField(PropertyInfo property)
        {
            if (!(property.Name.StartsWith("U_") || SystemFields.Contains(property.Name)))
            {
                return false;
            }
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(object);
        }

        /// <summary>The fields of a row of the table: name, description and type.</summary>
        public static List<Tuple<string, string, Type>> Definitions(Type beanType, string tableName, string token)
        {
            var result = Declared(beanType).Select(p => Tuple.Create(p.Name, p.Name, p.PropertyType)).ToList();
            foreach (KeyValuePair<string, string> userField in UserFields(tableName, token))
            {
                int declared = result.FindIndex(p => string.Equals(p.Item1, userField.Key, StringComparison.OrdinalIgnoreCase));
                if (declared >= 0)
                {
                    result[declared] = Tuple.Create(result[declared].Item1, userField.Value, result[declared].Item3);
                }
                else
                {
                    result.Add(Tuple.Create(userField.Key, userField.Value, (Type)null));
                }
            }
            return result;
        }

        public static FieldDictionary Create(IEnumerable<Tuple<string, string, Type>> definitions, Action onChanged)
        {
            var dictionary = new FieldDictionary();
            foreach (var definition in definitions)
            {
                dictionary.Ensure(definition.Item1, definition.Item2, definition.Item3).OnChanged = onChanged;
            }
            return dictionary;
        }

        /// <summary>Whether the company defines the user field (U_ name) on the table.</summary>
        internal static bool HasUserField(string tableName, string token, string name)
        {
            return UserFields(tableName, token).Any(p => p.Key == name);
        }

        /// <summary>The user fields of the table (U_ name, description or the CUFD column named) as the company defines them.</summary>
        internal static List<KeyValuePair<string, string>> UserFields(string tableName, string token, string column = "Descr")
        {
            var result = new List<KeyValuePair<string, string>>();
            var qm = new QueryManager();
            qm.SimpleTableName = "CUFD";
            qm.SetSimpleResultFields(new string[] { "AliasID", column });
            qm.SetSimpleWhereFields(new string[] { "TableID" });
            using (CTRecordset rs = qm.ExecuteSimpleParameters(token, "@" + tableName))
            {
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    result.Add(new KeyValuePair<string, string>("U_" + rs.Fields.Item("AliasID").Value, Convert.ToString(rs.Fields.Item(column).Value)));
                    rs.MoveNext();
                }
            }
            return result;
        }
    }
}

namespace CylaLia.ProcessForce.API.Core
{
    internal static partial class BeanFields
    {
        /// <summary>
        /// Marks the user fields of the table that hold a time of day (CUFD TypeID 'N' with EditType
        /// 'T', as the order schedule results screen tests them).
        /// </summary>
        internal static void MarkTimeUserFields(FieldDictionary dictionary, string tableName, string token)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = "CUFD";
            qm.SetSimpleResultFields(new string[] { "AliasID" });
            qm.SetSimpleWhereFields(new string[] { "TableID", "TypeID", "EditType" });
            using (CTRecordset rs = qm.ExecuteSimpleParameters(token, "@" + tableName, "N", "T"))
            {
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    string name = "U_" + rs.Fields.Item("AliasID").Value;
                    if (dictionary.ContainsKey(name))
                    {
                        dictionary[name].IsTime = true;
                    }
                    rs.MoveNext();
                }
            }
        }
    }
}
