// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Marks a form's static field with the matrix column (unique ID and item type) it stands for.

using System;

namespace CylaLia.Core.UI.Attributes
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public partial class MatrixColumnAttribute : Attribute
    {
        public string UniqueId { get; set; }

        public string ColumnType { get; set; }
    }
}
