using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.HelpConfig
{
    [UDOObject(ObjectTypes.HelpConfigType)]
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
        public string U_FormType { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemUniqueId { get { return Get<string>(); } set { Set(value); } }
        public string U_HelpFilePath { get { return Get<string>(); } set { Set(value); } }

        public bool GetByFormTypeItemUid(string formType, string itemUniqueId)
        {
            // The table's key "Index" makes the form type and item id unique.
            string code = QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_OHCF", "Code",
                new[] { "U_FormType", "U_ItemUniqueId" }, new object[] { formType, itemUniqueId });
            return !string.IsNullOrEmpty(code) && GetByKey(code) == 0;
        }
    }
}
