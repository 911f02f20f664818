// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Marks a form's static field with the data table column (unique ID, type and size) it stands for.

using System;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Attributes
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public partial class DataTableColumnAttribute : Attribute
    {
        public string UniqueId { get; set; }

        public BoFieldsType DataType { get; set; }

        public int DataSize { get; set; }
    }
}
