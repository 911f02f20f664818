// Replacement of the maker's framework (CylaLia.Core), written from its callers: a key (index) on
// the user fields of a user table.
using SAPbobsCOM;

namespace CylaLia.Core.DI.Setup.UDO.Model
{
    public partial interface IUDOTableKey
    {
        string KeyName { get; set; }
        string TableName { get; set; }
        string[] Columns { get; set; }
        BoYesNoEnum Unique { get; set; }
    }

    public partial class UDOTableKey : IUDOTableKey
    {
        public UDOTableKey() { }

        /// <summary>A key named keyName on the fields given (without the U_ prefix).</summary>
        public UDOTableKey(string keyName, string tableName, params string[] columns)
        {
            KeyName = keyName;
            TableName = tableName;
            Columns = columns;
        }

        /// <summary>A key named "Index" on the fields given.</summary>
        public UDOTableKey(string tableName, string[] columns) : this("Index", tableName, columns) { }

        public UDOTableKey(string keyName, string tableName, string[] columns, BoYesNoEnum unique)
            : this(keyName, tableName, columns)
        {
            Unique = unique;
        }

        public string KeyName { get; set; }
        public string TableName { get; set; }
        public string[] Columns { get; set; } = new string[0];
        public BoYesNoEnum Unique { get; set; } = BoYesNoEnum.tNO;
    }
}
