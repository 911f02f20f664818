using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.HelpConfig
{
    /// <summary>Help configuration: the help file shown for an item of a form type (UDO and header
    /// DORBEFEN_OHCF; fields as the database part declares them).</summary>
    public interface IHelpConfig : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_FormType { get; set; }
        string U_ItemUniqueId { get; set; }
        string U_HelpFilePath { get; set; }

        /// <summary>Reads the record of the form type and item; false when there is none.</summary>
        bool GetByFormTypeItemUid(string formType, string itemUniqueId);
    }

    [UDOObject(ObjectTypes.ptHelpConfig, ObjectTypes.HelpConfigType)]
    public class HelpConfig : UDOBean, IHelpConfig
    {
        public HelpConfig(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OHCF"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OHCF"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_FormType { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemUniqueId { get { return Get<string>(); } set { Set(value); } }
        public string U_HelpFilePath { get { return Get<string>(); } set { Set(value); } }

        public bool GetByFormTypeItemUid(string formType, string itemUniqueId)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = "@" + TableName;
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { "U_FormType", "U_ItemUniqueId" });
            string code;
            using (CTRecordset rs = qm.ExecuteSimpleParameters(Token, formType, itemUniqueId))
            {
                if (rs.RecordCount == 0)
                {
                    return false;
                }
                code = System.Convert.ToString(rs.Fields.Item("Code").Value);
            }
            return GetByKey(code) == 0;
        }
    }
}
