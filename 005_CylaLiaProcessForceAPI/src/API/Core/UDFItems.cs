using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>
    /// The user-defined fields of a UDO row: the U_ fields of its table that the bean's own
    /// properties do not name.
    /// </summary>
    public class UDFItems
    {
        private readonly System.Func<FieldDictionary> fieldDictionary;
        private readonly ICollection<string> declared;

        internal UDFItems(System.Func<FieldDictionary> fieldDictionary, ICollection<string> declared)
        {
            this.fieldDictionary = fieldDictionary;
            this.declared = declared;
        }

        public FieldInformation Item(string databasePropertyName)
        {
            return fieldDictionary()[databasePropertyName];
        }

        /// <summary>The number of user-defined fields (those getUDFNames lists).</summary>
        public int Count
        {
            get { return getUDFNames().Length; }
        }

        public string[] getUDFNames()
        {
            return fieldDictionary().GetFieldInformations
                .Select(p => p.DatabasePropertyName)
                .Where(p => p.StartsWith("U_") && !declared.Contains(p))
                .ToArray();
        }
    }
}
