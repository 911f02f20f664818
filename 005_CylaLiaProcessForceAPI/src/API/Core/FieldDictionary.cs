/*
 * Holds a row's fields twice: a case-insensitive map for lookup by database name, and a list in
 * the order Ensure first added them. Enumeration, Changed and the bulk resets walk the list, so
 * fields come back in creation order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>
    /// The fields of one UDO row by database name (U_xxx, Code, DocEntry, LineId ...).
    /// </summary>
    public class FieldDictionary
    {
        /// <summary>
        /// Case-insensitive, so "U_Qty" and "u_qty" name one field.
        /// </summary>
        private readonly Dictionary<string, FieldInformation> fields = new Dictionary<string, FieldInformation>(StringComparer.OrdinalIgnoreCase);
        private readonly List<FieldInformation> order = new List<FieldInformation>();

        public FieldInformation this[string databasePropertyName]
        {
            get
            {
                FieldInformation field;
                // Unknown names throw rather than return null; check ContainsKey first when a
                // field may be absent.
                if (!fields.TryGetValue(databasePropertyName, out field))
                {
                    throw new KeyNotFoundException(string.Format("The field {0} is not known.", databasePropertyName));
                }
                return field;
            }
        }

        public IEnumerable<FieldInformation> GetFieldInformations
        {
            get { return order; }
        }

        public bool ContainsKey(string databasePropertyName)
        {
            return fields.ContainsKey(databasePropertyName);
        }

        /// <summary>Sets a field's value (converted, marked changed) without notifying the object of the change.</summary>
        public void SetValueWithoutHandling(string databasePropertyName, object newValue)
        {
            FieldInformation field = this[databasePropertyName];
            // OnChanged is detached only for this assignment: the value is still converted and
            // marked changed, but the owner's change handling does not run.
            Action onChanged = field.OnChanged;
            field.OnChanged = null;
            field.Value = newValue;
            field.OnChanged = onChanged;
        }

        internal FieldInformation Ensure(string databasePropertyName, string fieldDescription, Type fieldType)
        {
            FieldInformation field;
            if (!fields.TryGetValue(databasePropertyName, out field))
            {
                field = new FieldInformation(databasePropertyName, fieldDescription ?? databasePropertyName, fieldType);
                fields.Add(databasePropertyName, field);
                order.Add(field);
            }
            else if (!string.IsNullOrEmpty(fieldDescription))
            {
                field.FieldDescription = fieldDescription;
            }
            return field;
        }

        internal IEnumerable<FieldInformation> Changed
        {
            // Evaluated anew on each enumeration, so it reflects the current flags.
            get { return order.Where(p => p.IsChanged); }
        }

        internal void ClearValues()
        {
            foreach (var field in order)
            {
                // Load clears IsChanged, so a cleared row reports no changes.
                field.Load(null);
            }
        }

        internal void MarkUnchanged()
        {
            foreach (var field in order)
            {
                // Values stay; only the flags reset, leaving Changed empty.
                field.IsChanged = false;
            }
        }
    }
}
